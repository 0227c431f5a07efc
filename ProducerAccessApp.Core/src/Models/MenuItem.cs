/*
 * Describes a navigation menu entry by one of a fixed set of item kinds and the view model type
 * attached to it.
 */
using System;

namespace ProducerAccessApp.Core.Models
{
    public class MenuItem
    {
        public enum MenuItemType
        {
            Home,
            Accounts,
            AddModules,
            Modules,
            Statements,
            CheckRegister,
            OwnershipStatement,
            Signatures
        }

        public MenuItemType ItemType { get; set; }
        public Type ViewModelType { get; set; }
    }
}

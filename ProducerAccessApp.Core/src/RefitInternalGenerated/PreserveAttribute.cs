/*
 * Declares a marker attribute that can be placed on types, constructors, methods, properties,
 * fields and events; the attribute has no logic of its own.
 */
namespace RefitInternalGenerated
{
    using System;
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;
        /// <summary>
        /// Plain public flags that nothing in the attribute reads.
        /// </summary>
        public bool Conditional;
    }
}

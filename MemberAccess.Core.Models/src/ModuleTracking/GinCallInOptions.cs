/*
 * Groups the harvest types, module types, seed varieties and harvesters for one gin code. The
 * collections have no default and stay null until set.
 */
using System.Collections.Generic;

namespace MemberAccess.Core.Models.ModuleTracking
{
    public class GinCallInOptions
    {
        public int GinCode { get; set; }

        public IEnumerable<HarvestType> HarvestTypes { get; set; }

        public IEnumerable<ModuleType> ModuleTypes { get; set; }

        public IEnumerable<SeedVariety> SeedVarieties { get; set; }

        public IEnumerable<Harvester> Harvesters { get; set; }
    }
}

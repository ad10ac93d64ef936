// Stands in for the platform's view model of an extruded part.
using System;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;
using NetBase.VMs;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    public partial class ExtrusionVM : AssemblyPartVM
    {
        internal ExtrusionVM(ExtrusionDefinition model, AssemblyOccurrenceVM parent)
            : base(model, parent)
        {
            Region = model.Region;
        }

        public new ExtrusionDefinition Model => (ExtrusionDefinition)base.Model;

        /// <summary>The region type chosen (bound to the view; the model follows when the change is made).</summary>
        public ExtrusionDefinition.RegionType Region { get; set; }
    }
}

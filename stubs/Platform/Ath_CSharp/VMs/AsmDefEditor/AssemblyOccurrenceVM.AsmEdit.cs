// Stands in for the platform's view model of an occurrence: the components of the definition it refers to.
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Assembly;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    public partial class AssemblyOccurrenceVM : AssemblyPartVM
    {
        private List<AssemblyPartVM> _Parts;

        internal AssemblyOccurrenceVM(AssemblyOccurence model, AssemblyOccurrenceVM parent)
            : base(model, parent)
        {
        }

        public new AssemblyOccurence Model => (AssemblyOccurence)base.Model;

        public IReadOnlyCollection<AssemblyPartVM> Parts
        {
            get
            {
                if (_Parts == null)
                {
                    _Parts = (Model.AssemblyDefinition as AssemblyDefinition)?.Components.Select(c => Create(c, this)).ToList() ?? new List<AssemblyPartVM>();
                }
                return _Parts;
            }
        }

        public void SetReference(AssemblyDefinition definition)
        {
            Model.AssemblyDefinition = definition;
            Model.Reference = definition?.Id;
            _Parts = null;
            OnPropertyChanged(nameof(Parts));
        }
    }
}

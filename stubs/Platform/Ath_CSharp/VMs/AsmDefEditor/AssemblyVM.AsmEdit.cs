// Stands in for the platform's view model of the edited assembly: its top-level components.
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using NetBase.VMs;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    public partial class AssemblyVM : ViewModelBase
    {
        private readonly List<AssemblyPartVM> _Parts;

        public AssemblyVM(AssemblyDefinition model)
        {
            Model = model;
            _Parts = model.Components.Select(c => AssemblyPartVM.Create(c, null)).ToList();
        }

        public AssemblyDefinition Model { get; }

        public string DisplayName => Model.ToFormattedLabel();

        public IReadOnlyCollection<AssemblyPartVM> Parts => _Parts;

        public string ItemNumber
        {
            get { return Model.ItemNumber; }
            set
            {
                Model.ItemNumber = value;
                OnPropertyChanged();
            }
        }

        public AssemblyPartVM AddPart(IPartDefinition part)
        {
            return Add((ComponentDefinition)part);
        }

        public AssemblyPartVM AddOccurence(AssemblyOccurence occurence)
        {
            return Add(occurence);
        }

        private AssemblyPartVM Add(ComponentDefinition component)
        {
            Model.Add(component);
            AssemblyPartVM vm = AssemblyPartVM.Create(component, null);
            _Parts.Add(vm);
            OnPropertyChanged(nameof(Parts));
            return vm;
        }

        /// <summary>Puts the part in the place of the old component; gives the new view model.</summary>
        public AssemblyPartVM ReplacePart(AssemblyPartVM old, IPartDefinition part)
        {
            var component = (ComponentDefinition)part;
            Model.Replace((ComponentDefinition)old.Model, component);
            AssemblyPartVM vm = AssemblyPartVM.Create(component, null);
            int i = _Parts.IndexOf(old);
            if (i < 0)
            {
                _Parts.Add(vm);
            }
            else
            {
                _Parts[i] = vm;
            }
            OnPropertyChanged(nameof(Parts));
            return vm;
        }

        public bool RemovePart(AssemblyPartVM part)
        {
            if (!_Parts.Remove(part))
            {
                return false;
            }
            Model.Remove((ComponentDefinition)part.Model);
            OnPropertyChanged(nameof(Parts));
            return true;
        }
    }
}

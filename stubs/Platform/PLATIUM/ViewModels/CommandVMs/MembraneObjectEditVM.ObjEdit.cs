// Stands in for the platform's membrane editor view model: the membrane type.
using Ath_CSharp.Data;
using PLATIUM.Model.Data.Objects;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class MembraneObjectEditVM : EditObjectVM
    {
        protected MembraneObjectEditVM(DefinitionObject dataObject, IPlattformFunctionality platformFunctionality, IObjectPreviewFactory previewFactory = null)
            : base(dataObject, platformFunctionality, previewFactory)
        {
        }

        public virtual MembraneType MembraneType
        {
            get { return ((AthMembraneDefinition)DataObject).MembraneType; }
            set
            {
                ((AthMembraneDefinition)DataObject).MembraneType = value;
                UpdatePreview();
                NotifyPropertyChanged(nameof(MembraneType));
            }
        }
    }
}

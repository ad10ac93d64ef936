// Stands in for the platform's insulation editor view model: the construction type and what it shows.
using Ath_CSharp.Data;
using PLATIUM.Model.Data.Objects;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class InsulationObjectEditVM : EditObjectVM
    {
        protected InsulationObjectEditVM(DefinitionObject dataObject, IPlattformFunctionality platformFunctionality, IObjectPreviewFactory previewFactory = null)
            : base(dataObject, platformFunctionality, previewFactory)
        {
        }

        public virtual ConstructionType ConstructionType
        {
            get { return ((AthInsulationDefinition)DataObject).ConstructionType; }
            set
            {
                ((AthInsulationDefinition)DataObject).ConstructionType = value;
                UpdatePreview();
                NotifyPropertyChanged(nameof(ConstructionType));
                NotifyPropertyChanged(nameof(IsCornerJointTypeVisible));
            }
        }

        /// <summary>The corner joint type applies to every construction but the expansion joint.</summary>
        public bool IsCornerJointTypeVisible => ConstructionType != ConstructionType.Expansion;
    }
}

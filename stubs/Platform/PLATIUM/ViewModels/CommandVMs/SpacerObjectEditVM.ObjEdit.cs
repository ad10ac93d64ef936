// Stands in for the platform's spacer editor view model.
using PLATIUM.Model.Data.Objects;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class SpacerObjectEditVM : EditObjectVM
    {
        protected SpacerObjectEditVM(DefinitionObject dataObject, IPlattformFunctionality platformFunctionality, IObjectPreviewFactory previewFactory = null)
            : base(dataObject, platformFunctionality, previewFactory)
        {
        }
    }
}

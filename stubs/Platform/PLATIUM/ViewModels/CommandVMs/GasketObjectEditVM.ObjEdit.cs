// Stands in for the platform's gasket editor view model.
using PLATIUM.Model.Data.Objects;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class GasketObjectEditVM : EditObjectVM
    {
        protected GasketObjectEditVM(DefinitionObject dataObject, IPlattformFunctionality platformFunctionality, IObjectPreviewFactory previewFactory = null)
            : base(dataObject, platformFunctionality, previewFactory)
        {
        }
    }
}

// Stands in for the platform's seal editor view model: whether the seal's angle can be entered.
using PLATIUM.Model.Data.Objects;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class SealObjectEditVM : EditObjectVM
    {
        private bool _IsAngleEnable = true;

        protected SealObjectEditVM(DefinitionObject dataObject, IPlattformFunctionality platformFunctionality, IObjectPreviewFactory previewFactory = null)
            : base(dataObject, platformFunctionality, previewFactory)
        {
        }

        public virtual bool IsAngleEnable
        {
            get { return _IsAngleEnable; }
            set
            {
                _IsAngleEnable = value;
                NotifyPropertyChanged(nameof(IsAngleEnable));
            }
        }
    }
}

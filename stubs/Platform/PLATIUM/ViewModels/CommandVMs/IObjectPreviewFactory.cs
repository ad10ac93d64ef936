// Stands in for the platform's interface of a preview maker for the object editors.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;
using PLATIUM.ViewModels.GdxFolder;

namespace PLATIUM.ViewModels.CommandVMs
{
    public interface IObjectPreviewFactory
    {
        GdxInterface CreatePreview(DefinitionObject obj, ViewDirection viewDirection, DataItem parm);
    }
}

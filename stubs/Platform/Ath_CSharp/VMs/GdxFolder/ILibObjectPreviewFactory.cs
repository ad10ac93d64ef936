// Stands in for the platform's interface of the library dialogs' preview maker.
using System.Collections.Generic;
using Ath_CSharp.Models.Libs;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.VMs.GdxFolder
{
    public interface ILibObjectPreviewFactory
    {
        Gdx CreateDefaultPreview(ViewDirection viewDir, ViewType viewMode);
        Gdx CreatePreview(Library lib, LibObjectDefinition definition, ViewDirection viewDir, ViewType viewMode);
        IReadOnlyList<ViewDirection> GetViewDirections(LibraryObjectType objType);
        ViewDirection GetDefaultViewDirection(LibraryObjectType objType);
        ViewType GetDefaultViewMode(LibraryObjectType objType);
    }
}

// Stands in for the platform's interface through which an object editor asks the host for its dialogs and data.
using Ath_CSharp.Data;
using PLATIUM.Model.Data.Objects;
using PLATIUM.Model.Data.Units;
using PLATIUM.ViewModels.Core;

namespace PLATIUM.ViewModels.CommandVMs
{
    public interface IPlattformFunctionality
    {
        CommandVM OwnerVM { get; set; }
        string SelectMaterial(string currentMaterial);
        string GetMaterialDisplayName(string mat);
        string SelectItemNumber(string currentItemNumber);
        Millimeter GetDistance(string prompt);
        void EditHatchSettingsWithoutDlg(LayerHatchType hatchType, bool isHatch2);
        LayerHatchType EditHatchSettings(bool isHatch2);
        void EditLayerSettingsWithoutDlg(LayerHatchType layerType);
        LayerHatchType EditLayerSettings();
        int EditLabelSettings();
        string GetObjLabelDisplayName();
        DefinitionObject ReadDataObject();
        DefinitionObject Restore();
        bool Save();
        bool SaveAs();
        DefinitionObject SelectObject();
        string ReadItemNumber(DefinitionObject dataObject);
        DefinitionObject RestoreFavorite();
        void SaveFavorite();
        DefinitionObject UseTemplate();
        void SaveTemplate();
        void DeleteTemplate();
        string DlgInfoText();
        string DlgInfoTextView();
    }
}

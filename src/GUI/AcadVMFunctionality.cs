/*
 * Implements the platform functions a command view model calls for one object type: choosing
 * material, item number and distance, editing hatch, layer and label settings, and saving,
 * restoring and selecting definitions, favourites and templates. Most methods open an AttributeMgr
 * for _ObjType, read its attribute data from configuration with gen_from_cfg, change it and write
 * it back with gen_to_cfg, so the data itself lives in the shared configuration. Dialogs take the
 * owner view model's window handle, so OwnerVM must be set first. Hatch and layer edits mirror
 * values between attributes and the hatch and layer configuration sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using PLATIUM.Model.Data.Units;
using Ath_CSharp.Dialoge;
using Cpl_Net;
using PLATIUM.Model.Tables.CPLDefinitionObjects;
using Ath_CSharp.Data;
using Autodesk.AutoCAD.ApplicationServices;
using RalvoNor.Model.Scene;
using PLATIUM.Model.Data.Objects;
using RalvoNor.Extensions;
using PLATIUM.ViewModels.GdxFolder;
using NetCommands;

namespace RalvoNor.GUI
{
    class AcadVMFunctionality : IPlattformFunctionality
    {
        private readonly string _ObjType;
        /// <summary>
        /// Assigned once through OwnerVM; supplies the parent window handle for dialogs.
        /// </summary>
        private CommandVM _OwnerVM;

        /// <summary>
        /// Set after a confirmed hatch dialog; the next EditHatchSettingsWithoutDlg call then skips
        /// matObjHatchInit once and clears it.
        /// </summary>
        private bool _ComeFromHatchDlg;

        internal AcadVMFunctionality(string objType)
        {
            _ObjType = objType;
        }

        #region IPlattformFunctionality Members

        public CommandVM OwnerVM
        {
            get => _OwnerVM;
            // Only an assignment while the field is null takes effect; assigning null keeps it
            // open, and any later assignment throws, even with the same view model.
            set
            {
                if (_OwnerVM == null)
                    _OwnerVM = value;
                else
                    throw new Exception("Overwrite owner not possible");
            }
        }

        /// <summary>
        /// newMat starts as the current material and is updated by the tree dialog; only a result
        /// of 1 stores it as MAT in the attributes, runs objGen on the regenerated data and writes
        /// that back unless objGen cleared it. Returns the chosen material, or null when the dialog
        /// was not confirmed.
        /// </summary>
        public string SelectMaterial(string currentMaterial)
        {
            string helpPath = "";
            Dlg.helpFind("~", ref helpPath);

            DlgEnvMatTree matTreeDlgParams = new DlgEnvMatTree
            {
                filter = new string[] { "SYSTEM" },
                bFull = false,
                bAll = true,
                helpFile = helpPath,
                helpTopic = "~_MAT_SELECT",
                hWndParent = _OwnerVM.WindowHandle.ToInt64()
            };

            string newMat = currentMaterial;
            if (Dlg.MatTree(matTreeDlgParams, ref newMat) == 1)
            {
                using (AttributeMgr att = new AttributeMgr(_ObjType))
                {
                    att.att_set("MAT", newMat);
                    DataItem posData = att.gen_from_cfg();
                    Main.objGen(ref posData);

                    if (posData != null)
                    {
                        att.gen_to_cfg(posData);
                    }
                }

                return newMat;
            }
            return null;
        }

        public string GetMaterialDisplayName(string mat)
        {
            using (MatMgr matMgr = new MatMgr())
            {
                return matMgr.matLabel(mat);
            }
        }

        public string SelectItemNumber(string currentItemNumber)
        {
            using (AttributeMgr attMgr = new AttributeMgr(_ObjType))
            {
                DataItem attributeData = attMgr.gen_from_cfg(false);

                string eOrderItemNumber;
                // Returns null when the order dialog is not confirmed.
                if (ObjOrderNewDlg.ShowDialog(attributeData, out eOrderItemNumber))
                {
                    return eOrderItemNumber;
                }
            }

            return null;

        }

        public Millimeter GetDistance(string prompt)
        {
            var res = Application.DocumentManager.MdiActiveDocument.Editor.GetDistance("\n" + prompt);
            // Only a Cancel status yields Millimeter.Invalid; any other status converts res.Value
            // from the drawing unit to millimetres.
            if (res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
            {
                return Millimeter.Invalid;
            }
            else
            {
                var aunit = Main.acadUnitGet();
                double dist = res.Value;
                Main.acad_unit_cv(ref dist, aunit, lUnit.kMillimeter);
                return (Millimeter)dist;
            }
        }

        public void EditHatchSettingsWithoutDlg(LayerHatchType hatchType, bool isHatch2)
        {
            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            int hatchIndex = 0;
            // SYSTEM, MATERIAL and PROJECT map to 0, 1 and 2; any other value, such as NONE, keeps
            // 0.
            if (hatchType == LayerHatchType.SYSTEM)
                hatchIndex = 0;
            else if (hatchType == LayerHatchType.MATERIAL)
                hatchIndex = 1;
            else if (hatchType == LayerHatchType.PROJECT)
                hatchIndex = 2;

            attMgr.att_set(isHatch2 ? "IS_HATCH2" : "IS_HATCH", hatchIndex);

            // The index is written both to the object's attributes and to the shared hatch
            // configuration, under IS_HATCH2 instead of IS_HATCH for the second hatch.
            Main.cfgSet(new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "IS_HATCH2" : "IS_HATCH" }, hatchIndex);

            // After a confirmed EditHatchSettings the hatch was already initialized, so this skips
            // matObjHatchInit once and resets the flag.
            if (!_ComeFromHatchDlg)
            {
                DataItem attData = attMgr.gen_from_cfg();
                if (attData != null)
                {
                    Main.matObjHatchInit(attData);
                }
            }
            else
                _ComeFromHatchDlg = false;

            object[] hatchKey = new object[] { };
            // PROJECT and any unlisted type, including NONE, read the HATCH_OWN entry.
            if (hatchType == LayerHatchType.SYSTEM)
                hatchKey = new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "HATCH_SYS2" : "HATCH_SYS" };
            else if (hatchType == LayerHatchType.MATERIAL)
                hatchKey = new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "HATCH_MAT2" : "HATCH_MAT" };
            else
                hatchKey = new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "HATCH_OWN2" : "HATCH_OWN" };

            // Pattern name, angle and scale come from sub-keys 2, 50 and 40 of the chosen entry;
            // each attribute is set only when its value exists, so missing values leave the old
            // attribute untouched.
            string patName = "";
            var hatchNameKey = new List<object>(hatchKey);
            hatchNameKey.AddRange(new object[] { 2 });
            if (Main.cfgGet(hatchNameKey.ToArray(), ref patName))
                attMgr.att_set(isHatch2 ? "HPNAME2" : "HPNAME", patName);

            double angle = 0.0;
            List<object> hatchAngleKey = new List<object>(hatchKey);
            hatchAngleKey.AddRange(new object[] { 50 });
            if (Main.cfgGet(hatchAngleKey.ToArray(), ref angle))
                attMgr.att_set(isHatch2 ? "HPANG2" : "HPANG", angle);

            double scale = 0.0;
            List<object> hatchScaleKey = new List<object>(hatchKey);
            hatchScaleKey.AddRange(new object[] { 40 });
            if (Main.cfgGet(hatchScaleKey.ToArray(), ref scale))
                attMgr.att_set(isHatch2 ? "HPSCALE2" : "HPSCALE", scale);
        }


        /// <summary>
        /// Initializes the hatch settings from the current attributes, opens the hatch dialog and,
        /// on a result of 1, copies the chosen type and pattern values back into the attributes. If
        /// IS_HATCH is missing from the configuration, the attribute is removed and hatchType stays
        /// 0, so the SYSTEM entry is read and SYSTEM is returned. Example: a stored -1 reads
        /// HATCH_OWN and returns NONE; a value outside -1..2 throws after the attributes were
        /// already updated. Any other dialog result returns NONE without changes.
        /// </summary>
        public LayerHatchType EditHatchSettings(bool isHatch2)
        {

            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            DataItem attData = attMgr.gen_from_cfg();
            if (attData != null)
            {
                Main.matObjHatchInit(attData);
            }

            var dlgEnvironment = new Ath_Net.AthDlgEnv() { typ = _ObjType };
            if (Ath_Net.MfcDlg.Hatch(dlgEnvironment) == 1)
            {
                int hatchType = 0;
                if (Main.cfgGet(new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "IS_HATCH2" : "IS_HATCH" }, ref hatchType))
                    attMgr.att_set(isHatch2 ? "IS_HATCH2" : "IS_HATCH", hatchType);
                else
                    attMgr.att_remove(isHatch2 ? "IS_HATCH2" : "IS_HATCH");
                object[] hatchKey = new object[] { };
                if (hatchType == 0)
                    hatchKey = new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "HATCH_SYS2" : "HATCH_SYS" };
                else if (hatchType == 1)
                    hatchKey = new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "HATCH_MAT2" : "HATCH_MAT" };
                else
                    hatchKey = new object[] { "*ATH_OBJ_HATCH*", isHatch2 ? "HATCH_OWN2" : "HATCH_OWN" };

                string patName = "";
                List<object> hatchNameKey = new List<object>(hatchKey);
                hatchNameKey.AddRange(new object[] { 2 });
                if (Main.cfgGet(hatchNameKey.ToArray(), ref patName))
                    attMgr.att_set(isHatch2 ? "HPNAME2" : "HPNAME", patName);

                double angle = 0.0;
                List<object> hatchAngleKey = new List<object>(hatchKey);
                hatchAngleKey.AddRange(new object[] { 50 });
                if (Main.cfgGet(hatchAngleKey.ToArray(), ref angle))
                    attMgr.att_set(isHatch2 ? "HPANG2" : "HPANG", angle);

                double scale = 0.0;
                List<object> hatchScaleKey = new List<object>(hatchKey);
                hatchScaleKey.AddRange(new object[] { 40 });
                if (Main.cfgGet(hatchScaleKey.ToArray(), ref scale))
                    attMgr.att_set(isHatch2 ? "HPSCALE2" : "HPSCALE", scale);

                // Tells the next EditHatchSettingsWithoutDlg call not to run matObjHatchInit
                // again.
                _ComeFromHatchDlg = true;

                switch (hatchType)
                {
                    case 0: return LayerHatchType.SYSTEM;
                    case 1: return LayerHatchType.MATERIAL;
                    case 2: return LayerHatchType.PROJECT;
                    case -1: return LayerHatchType.NONE;
                    default: throw new Exception("Unknown hatchtype");
                }
            }
            return LayerHatchType.NONE;
        }

        /// <summary>
        /// Same mapping and configuration mirroring as the hatch variant, but matObjLayerInit
        /// always runs and the whole layer entry is merged instead of single values.
        /// </summary>
        public void EditLayerSettingsWithoutDlg(LayerHatchType layerType)
        {
            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            int layerIndex = 0;
            if (layerType == LayerHatchType.SYSTEM)
                layerIndex = 0;
            else if (layerType == LayerHatchType.MATERIAL)
                layerIndex = 1;
            else if (layerType == LayerHatchType.PROJECT)
                layerIndex = 2;

            attMgr.att_set("IS_LAY", layerIndex);

            Main.cfgSet(new object[] { "*ATH_OBJ_LAY*", "IS_LAY" }, layerIndex);

            DataItem attData = attMgr.gen_from_cfg();
            if (attData != null)
            {
                Main.matObjLayerInit(attData);
            }

            object[] layerKey = new object[] { };
            if (layerType == LayerHatchType.SYSTEM)
                layerKey = new object[] { "*ATH_OBJ_LAY*", "LAY_SYS" };
            else if (layerType == LayerHatchType.MATERIAL)
                layerKey = new object[] { "*ATH_OBJ_LAY*", "LAY_MAT" };
            else
                layerKey = new object[] { "*ATH_OBJ_LAY*", "LAY_OWN" };

            // The chosen layer entry overwrites matching values in the attribute data; with no
            // attribute data, the entry itself is written.
            var layerDataItem = Main.cfgGet(layerKey);
            var attLayerData = attMgr.gen_from_cfg();
            if (attLayerData != null)
            {
                attLayerData.mergeFrom(layerDataItem, MergeMode.kOverwriteValue);
                attMgr.gen_to_cfg(attLayerData);
            }
            else
                attMgr.gen_to_cfg(layerDataItem);
        }

        /// <summary>
        /// Layer counterpart of EditHatchSettings: a missing IS_LAY removes the attribute and falls
        /// back to LAY_SYS and SYSTEM, -1 reads LAY_OWN and returns NONE, values outside -1..2
        /// throw after the layer data was written, and any dialog result other than 1 returns NONE.
        /// </summary>
        public LayerHatchType EditLayerSettings()
        {
            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            DataItem attData = attMgr.gen_from_cfg();
            if (attData != null)
            {
                Main.matObjLayerInit(attData);
            }

            var dlgEnvironment = new Ath_Net.AthDlgEnv() { typ = _ObjType };
            if (Ath_Net.MfcDlg.Layer(dlgEnvironment) == 1)
            {
                int layerType = 0;
                if (Main.cfgGet(new object[] { "*ATH_OBJ_LAY*", "IS_LAY" }, ref layerType))
                    attMgr.att_set("IS_LAY", layerType);
                else
                    attMgr.att_remove("IS_LAY");
                object[] layerKey = new object[] { };
                if (layerType == 0)
                    layerKey = new object[] { "*ATH_OBJ_LAY*", "LAY_SYS" };
                else if (layerType == 1)
                    layerKey = new object[] { "*ATH_OBJ_LAY*", "LAY_MAT" };
                else
                    layerKey = new object[] { "*ATH_OBJ_LAY*", "LAY_OWN" };

                var layerDataItem = Main.cfgGet(layerKey);
                var attLayerData = attMgr.gen_from_cfg();
                if (attLayerData != null)
                {
                    attLayerData.mergeFrom(layerDataItem, MergeMode.kOverwriteValue);
                    attMgr.gen_to_cfg(attLayerData);
                }
                else
                    attMgr.gen_to_cfg(layerDataItem);

                switch (layerType)
                {
                    case 0: return LayerHatchType.SYSTEM;
                    case 1: return LayerHatchType.MATERIAL;
                    case 2: return LayerHatchType.PROJECT;
                    case -1: return LayerHatchType.NONE;
                    default: throw new Exception("Unknown hatchtype");
                }
            }
            return LayerHatchType.NONE;
        }



        /// <summary>
        /// Returns the label dialog's result unchanged; only 1 writes back, after which
        /// objPresetSync is called with the fresh attribute data and the "*ATH_OBJ_PROP*"
        /// configuration.
        /// </summary>
        public int EditLabelSettings()
        {
            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            DataItem attData = attMgr.gen_from_cfg();
            int sResult = Ath_Net.MfcDlg.Label(new Ath_Net.AthDlgEnv() { typ = _ObjType }, attData);
            if (sResult == 1)
            {
                //make sure that non-edited lbl-cfg-values are preset values 
                //(dialog-window doesn't set a value if it is not changed)
                DataItem cfgLabel = Main.cfgGet(new object[] { "*ATH_OBJ_TXT*", "GEN" });
                attData.mergeFrom(cfgLabel, MergeMode.kOverwriteValue);
                attMgr.gen_to_cfg(attData);

                Main.objPresetSync(attMgr.gen_from_cfg(false), Main.cfgGet("*ATH_OBJ_PROP*"));
            }
            return sResult;
        }

        public string GetObjLabelDisplayName()
        {
            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            DataItem attData = attMgr.gen_from_cfg(false);

            string[] rows = new string[] { };

            // Rows are normalized with ldrTxtNrm only when objTxtGen succeeds; they are joined
            // with spaces, and no rows give an empty string.
            if (Main.objTxtGen(ref rows, attData))
            {
                rows = Main.ldrTxtNrm(rows);
            }

            string labelText = "";
            if (rows.Length > 0)
            {
                labelText = Ath_CSharp.cpl.lst_key(rows, " ");
            }

            return labelText.Trim();
        }

        public DefinitionObject ReadDataObject() => Factory.ReadDefinition(_ObjType);


        public DefinitionObject Restore()
        {
            // Returns null unless the restore dialog reports 1; otherwise the definition is read
            // again from configuration.
            if (Ath_Net.LspDlg.ObjRestore(_ObjType, 1, OwnerVM.WindowHandle.ToInt64()) == 1)
            {
                return Factory.ReadDefinition(_ObjType);
            }
            else
                return null;
        }

        public bool Save()
        {
            Ename definition = new Ename();
            DtaFilePointer objData = null;
            // Only when editObj succeeds are the current attributes written as GEN into that
            // definition's data; the silent save call runs in either case.
            if (Main.editObj(ref definition, _ObjType))
            {
                //Open definition -> some parts are only set on iteration
                objData = DtaFilePointer.open(DtaType.kReadWriteMode, DtaFilePointer.kReadWrite, definition, null);
                using var attMgr = new AttributeMgr(_ObjType);
                var dataItem = attMgr.gen_from_cfg();
                objData.set("GEN", dataItem);
            }
            if (objData != null)
            {
                DtaFilePointer.close(ref objData);
            }



            return Ath_Net.LspDlg.ObjSaveMute(_ObjType, OwnerVM.WindowHandle);
        }

        /// <summary>
        /// Writes GEN exactly as Save does before opening the save-as dialog.
        /// </summary>
        public bool SaveAs()
        {
            Ename definition = new Ename();
            DtaFilePointer objData = null;
            if (Main.editObj(ref definition, _ObjType))
            {
                //Open definition -> some parts are only set on iteration
                objData = DtaFilePointer.open(DtaType.kReadWriteMode, DtaFilePointer.kReadWrite, definition, null);
                using var attMgr = new AttributeMgr(_ObjType);
                var dataItem = attMgr.gen_from_cfg();
                objData.set("GEN", dataItem);
            }
            if (objData != null)
            {
                DtaFilePointer.close(ref objData);
            }

            return Ath_Net.LspDlg.ObjSaveAs(_ObjType, OwnerVM.WindowHandle.ToInt64());
        }

        public DefinitionObject SelectObject()
        {
            var scene = new ACADScene(Application.DocumentManager.MdiActiveDocument);
            // Cancelling the pick leaves the configuration as it is and the current definition is
            // returned anyway; a picked entity's GEN data first replaces the type's attribute
            // configuration.
            Ename selectedEntity = scene.SelectEntity(new Message("CPL_VIEWS_019", "Objekt wählen"), null, out var _);

            DtaFilePointer data = null;
            if (!Ename.isNullOrEmpty(selectedEntity))
            {
                data = DtaFilePointer.open(DtaType.kReadWriteMode, DtaFilePointer.kReadWrite, selectedEntity, null);
                DataItem genData = data.get("GEN");
                new AttributeMgr(_ObjType).gen_to_cfg(genData);
            }

            if (data != null)
            {
                DtaFilePointer.close(ref data);
            }
            return Factory.ReadDefinition(_ObjType);
        }

        public string ReadItemNumber(DefinitionObject dataObject)
        {
            string orderNr = null;
            // orderNr stays null if objOrderGet does not set it.
            Ath_Net.Ath.objOrderGet(ref orderNr, Factory.GetGendata(dataObject));
            return orderNr;
        }

        public DefinitionObject RestoreFavorite()
        {
            // The return value of FavRestore is ignored, so the definition read afterwards is
            // returned even when nothing was restored.
            Ath_Net.Ath.FavRestore(_ObjType, OwnerVM.WindowHandle.ToInt64());
            return Factory.ReadDefinition(_ObjType);
        }

        public void SaveFavorite()
        {
            Ath_Net.Ath.FavSave(_ObjType, OwnerVM.WindowHandle.ToInt64());
        }

        public DefinitionObject UseTemplate()
        {
            using var attMgr = new AttributeMgr(_ObjType);
            // att_reset runs before the read, so the returned definition reflects the reset
            // attributes.
            attMgr.att_reset();
            return Factory.ReadDefinition(_ObjType);
        }

        public void SaveTemplate()
        {
            using AttributeMgr attMgr = new AttributeMgr(_ObjType);
            DataItem attData = attMgr.gen_from_cfg();
            Ath_Net.Ath.ObjPresetSave(_ObjType, attData);
        }

        public void DeleteTemplate()
        {
            int rval = Ath_Net.Ath.ObjPresetRem(_ObjType);

            // The message box appears only when ObjPresetRem returns 1; other results pass
            // silently.
            if (rval == 1)
            {
                System.Windows.Forms.MessageBox.Show(Main.objTypeLabel(_ObjType) + "\n" + Main.msgGet("ATH_DIM_443", "Vorgabe entfernt"),
                    Main.MsgBoxTitle(),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        public string DlgInfoText()
        {
            return Ath_Net.Ath.infoText(_ObjType);
        }

        public string DlgInfoTextView()
        {
            return Ath_Net.Ath.infoTextView(_ObjType);
        }

        #endregion IPlattformFunctionality Members
    }
}

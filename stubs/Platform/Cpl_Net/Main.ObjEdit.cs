// Stands in for the platform's object functions: regeneration from the material, hatch and layer set-up, labels, presets, edit objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>
        /// Regenerates an object's data from its material (*MAT*/name): a material hatch or layer source takes the material's
        /// hatch (HATCH: 2 name, 50 angle, 40 scale) or LAYER.
        /// </summary>
        public static void objGen(ref DataItem gen)
        {
            if (gen == null)
            {
                return;
            }
            DataItem result = gen.get();
            string mat = null;
            int isHatch = 0;
            int isLay = 0;
            result.get("MAT", ref mat);
            result.get("IS_HATCH", ref isHatch);
            result.get("IS_LAY", ref isLay);
            DataItem matData = mat == null ? null : cfgGet(new object[] { "*MAT*", mat });
            if (matData != null)
            {
                if (isHatch == 1)
                {
                    CopyHatch(matData.Find("HATCH"), result, "");
                }
                string layer = null;
                if (isLay == 1 && matData.get("LAYER", ref layer))
                {
                    result.set("LAYER", layer);
                }
            }
            gen = result;
        }

        /// <summary>Sets up the hatch settings (*ATH_OBJ_HATCH*) from an object's data before the hatch dialog edits them.</summary>
        public static void matObjHatchInit(DataItem gen)
        {
            foreach (string suffix in new[] { "", "2" })
            {
                int isHatch = 0;
                gen.get("IS_HATCH" + suffix, ref isHatch);
                cfgSet(new object[] { "*ATH_OBJ_HATCH*", "IS_HATCH" + suffix }, isHatch);
                var own = new DataItem();
                CopyHatchBack(gen, own, suffix);
                if (own.Count > 0)
                {
                    cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_OWN" + suffix }, own);
                }
                string mat = null;
                DataItem matHatch = gen.get("MAT", ref mat) ? cfgGet(new object[] { "*MAT*", mat, "HATCH" }) : null;
                if (matHatch != null)
                {
                    cfgSet(new object[] { "*ATH_OBJ_HATCH*", "HATCH_MAT" + suffix }, matHatch);
                }
            }
        }

        /// <summary>Sets up the layer settings (*ATH_OBJ_LAY*) from an object's data before the layer dialog edits them.</summary>
        public static void matObjLayerInit(DataItem gen)
        {
            int isLay = 0;
            gen.get("IS_LAY", ref isLay);
            cfgSet(new object[] { "*ATH_OBJ_LAY*", "IS_LAY" }, isLay);
            string layer = null;
            if (gen.get("LAYER", ref layer))
            {
                cfgSet(new object[] { "*ATH_OBJ_LAY*", "LAY_OWN", "LAYER" }, layer);
            }
            string mat = null;
            string matLayer = null;
            if (gen.get("MAT", ref mat) && cfgGet(new object[] { "*MAT*", mat, "LAYER" }, ref matLayer))
            {
                cfgSet(new object[] { "*ATH_OBJ_LAY*", "LAY_MAT", "LAYER" }, matLayer);
            }
        }

        private static void CopyHatch(DataItem hatch, DataItem gen, string suffix)
        {
            if (hatch == null)
            {
                return;
            }
            string name = null;
            double angle = 0.0;
            double scale = 0.0;
            if (hatch.get(2, ref name))
            {
                gen.set("HPNAME" + suffix, name);
            }
            if (hatch.get(50, ref angle))
            {
                gen.set("HPANG" + suffix, angle);
            }
            if (hatch.get(40, ref scale))
            {
                gen.set("HPSCALE" + suffix, scale);
            }
        }

        private static void CopyHatchBack(DataItem gen, DataItem hatch, string suffix)
        {
            string name = null;
            double angle = 0.0;
            double scale = 0.0;
            if (gen.get("HPNAME" + suffix, ref name))
            {
                hatch.set(2, name);
            }
            if (gen.get("HPANG" + suffix, ref angle))
            {
                hatch.set(50, angle);
            }
            if (gen.get("HPSCALE" + suffix, ref scale))
            {
                hatch.set(40, scale);
            }
        }

        /// <summary>
        /// Brings the object's preset (*ATH_OBJ_PRESET*/type) in line with its data for the properties the property
        /// configuration marks (a key with a non-zero value); without a preset nothing changes.
        /// </summary>
        public static void objPresetSync(DataItem gen, DataItem props)
        {
            string type = null;
            if (gen == null || props == null || !gen.get("TYPE", ref type))
            {
                return;
            }
            DataItem preset = cfgGet(new object[] { "*ATH_OBJ_PRESET*", type });
            if (preset == null)
            {
                return;
            }
            foreach (var prop in props.Children)
            {
                int on = 0;
                DataItem value = gen.Find(prop.Key);
                if (value != null && props.get(prop.Key, ref on) && on != 0)
                {
                    preset.set(prop.Key, value);
                }
            }
            cfgSet(new object[] { "*ATH_OBJ_PRESET*", type }, preset);
        }

        /// <summary>The label rows of an object: its TXT1, TXT2, ... attributes in order.</summary>
        public static bool objTxtGen(ref string[] rows, DataItem gen)
        {
            if (gen == null)
            {
                return false;
            }
            var list = new List<string>();
            for (int i = 1; ; i++)
            {
                string row = null;
                if (!gen.get("TXT" + i, ref row))
                {
                    break;
                }
                list.Add(row);
            }
            rows = list.ToArray();
            return rows.Length > 0;
        }

        /// <summary>Normalises label rows: trimmed, empty rows dropped.</summary>
        public static string[] ldrTxtNrm(string[] rows)
        {
            return (rows ?? new string[0]).Select(r => (r ?? string.Empty).Trim()).Where(r => r.Length > 0).ToArray();
        }

        /// <summary>The display name of an object type (message ATH_OBJ_type, else the key).</summary>
        public static string objTypeLabel(string objType)
        {
            return msgGet("ATH_OBJ_" + objType, objType);
        }

        public static string MsgBoxTitle()
        {
            return msgGet("ATH_MSGBOX_TITLE", NetBase.VMs.ApplicationSettingsVM.ProductName);
        }

        /// <summary>The object of the type being edited in the drawing (*HZ_type*/ORIG), if there is one.</summary>
        public static bool editObj(ref Ename ename, string objType)
        {
            long handle = 0;
            if (!cfgGet(new object[] { "*HZ_" + objType + "*", "ORIG" }, ref handle) || handle == 0)
            {
                return false;
            }
            ename = new Ename(handle);
            return true;
        }
    }
}

// Stands in for the platform's object functions: item numbers, favourites (*ATH_FAV*), presets (*ATH_OBJ_PRESET*) and info texts.
using Cpl_Net;

namespace Ath_Net
{
    public static partial class Ath
    {
        /// <summary>The item number in an object's data (ORDER).</summary>
        public static bool objOrderGet(ref string orderNr, DataItem gen)
        {
            return gen != null && gen.get("ORDER", ref orderNr);
        }

        /// <summary>Puts the type's favourite back into its attributes, if one was saved.</summary>
        public static void FavRestore(string objType, long hwndParent)
        {
            DataItem favourite = Main.cfgGet(new object[] { "*ATH_FAV*", objType });
            if (favourite != null)
            {
                new AttributeMgr(objType).gen_to_cfg(favourite);
            }
        }

        /// <summary>Keeps the type's attributes as its favourite.</summary>
        public static void FavSave(string objType, long hwndParent)
        {
            Main.cfgSet(new object[] { "*ATH_FAV*", objType }, new AttributeMgr(objType).gen_from_cfg(false));
        }

        /// <summary>Keeps the data as the type's preset (template).</summary>
        public static void ObjPresetSave(string objType, DataItem data)
        {
            Main.cfgSet(new object[] { "*ATH_OBJ_PRESET*", objType }, data);
        }

        /// <summary>Removes the type's preset: 1 when there was one, else 0.</summary>
        public static int ObjPresetRem(string objType)
        {
            if (Main.cfgGet(new object[] { "*ATH_OBJ_PRESET*", objType }) == null)
            {
                return 0;
            }
            Main.cfgSet(new object[] { "*ATH_OBJ_PRESET*", objType }, null);
            return 1;
        }

        /// <summary>The dialog's info line: the type's name and its material.</summary>
        public static string infoText(string objType)
        {
            string mat = string.Empty;
            new AttributeMgr(objType).gen_from_cfg()?.get("MAT", ref mat);
            return Main.objTypeLabel(objType) + ": " + mat;
        }

        /// <summary>The dialog's view line: the type's name and the name it is saved under.</summary>
        public static string infoTextView(string objType)
        {
            string name = string.Empty;
            Main.cfgGet(new object[] { "*HZ_" + objType + "*", "NAME" }, ref name);
            return Main.objTypeLabel(objType) + " " + name;
        }
    }
}

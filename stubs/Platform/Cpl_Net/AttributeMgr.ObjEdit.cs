// Stands in for the platform's attribute manager: an object type's attributes in the configuration (*HZ_<type>*/GEN).
using System;

namespace Cpl_Net
{
    public partial class AttributeMgr : IDisposable
    {
        private readonly string _ObjType;

        public AttributeMgr(string objType)
        {
            _ObjType = objType;
        }

        private object[] Key(params object[] sub)
        {
            var key = new object[sub.Length + 2];
            key[0] = "*HZ_" + _ObjType + "*";
            key[1] = "GEN";
            sub.CopyTo(key, 2);
            return key;
        }

        /// <summary>The type's preset attributes (its template), or null.</summary>
        internal static DataItem Preset(string objType) => Main.cfgGet(new object[] { "*ATH_OBJ_PRESET*", objType });

        /// <summary>Completes the stored attributes with the preset's and the type.</summary>
        public void init()
        {
            DataItem gen = gen_from_cfg() ?? new DataItem();
            gen.set("TYPE", _ObjType);
            gen_to_cfg(gen);
        }

        public void att_set(string name, object value)
        {
            Main.cfgSet(Key(name), value);
        }

        public void att_remove(string name)
        {
            Main.cfgSet(Key(name), null);
        }

        /// <summary>Sets the attributes back to the preset (none without one).</summary>
        public void att_reset()
        {
            Main.cfgSet(Key(), Preset(_ObjType));
        }

        /// <summary>A copy of the attributes completed with the preset's; null when there are neither.</summary>
        public DataItem gen_from_cfg()
        {
            return gen_from_cfg(true);
        }

        /// <summary>A copy of the attributes, completed with the preset's when asked; null when there is nothing.</summary>
        public DataItem gen_from_cfg(bool withPreset)
        {
            DataItem gen = Main.cfgGet(Key());
            DataItem preset = withPreset ? Preset(_ObjType) : null;
            if (preset != null)
            {
                if (gen == null)
                {
                    gen = preset;
                }
                else
                {
                    gen.mergeFrom(preset, MergeMode.kKeepValue);
                }
            }
            if (gen != null && gen.Find("TYPE") == null)
            {
                gen.set("TYPE", _ObjType);
            }
            return gen;
        }

        /// <summary>Replaces the attributes (null writes nothing).</summary>
        public void gen_to_cfg(DataItem gen)
        {
            if (gen != null)
            {
                Main.cfgSet(Key(), gen);
            }
        }

        public void Dispose()
        {
        }
    }
}

// Stands in for the platform's attribute manager: the attributes of one object type in the configuration.
namespace Cpl_Net
{
    public partial class AttributeMgr
    {
        /// <summary>Sets an attribute of the type: configuration section *TYPE*, key = attribute name.</summary>
        public void att_set(string name, string value)
        {
            Main.cfgSet(new object[] { "*" + _ObjType + "*", name }, value);
        }
    }
}

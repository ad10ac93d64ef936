// Stands in for the platform's bar definition library: here, the cut classes its profiles are cut with.
using NetBase.Model.General;

namespace PLATIUM.Model.Libraries
{
    public partial class BarDefLibrary
    {
        public BarDefLibrary()
        {
            CutClassLib = CutClassReader.ReadFromCfg(true);
        }

        /// <summary>The cut classes, read from the configuration.</summary>
        public CutClassLibrary CutClassLib { get; }
    }
}

// Stands in for the platform's material table: a material's label from the configuration's material entries.
using System;
using Cpl_Net;

namespace PLATIUM.Model.Tables.CPLDefinitionObjects
{
    public partial class MatMgr : IDisposable
    {
        /// <summary>The label stored under *MAT*/name/LABEL, else the name itself.</summary>
        public string matLabel(string mat)
        {
            string label = mat;
            if (mat != null)
            {
                Main.cfgGet(new object[] { "*MAT*", mat, "LABEL" }, ref label);
            }
            return label;
        }

        public void Dispose()
        {
        }
    }
}

// Stands in for the platform's definition objects (a definition's type and data as an object).
using Cpl_Net;

namespace PLATIUM.Model.Data.Objects
{
    public partial class DefinitionObject
    {
        public string Type { get; set; }

        public DataItem Data { get; set; } = new DataItem();
    }
}

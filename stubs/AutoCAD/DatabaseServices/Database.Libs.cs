// Stands in for the host's drawing database: a database without a document (a drawing read from a file or a scratch drawing), its units.
using System.IO;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        private UnitsValue _Insunits = UnitsValue.Millimeters;

        /// <summary>The file the drawing was read from.</summary>
        public string Filename { get; private set; } = string.Empty;

        public UnitsValue Insunits
        {
            get { return _Insunits; }
            set { _Insunits = value; }
        }

        /// <summary>Reads the drawing file: here only its name is taken; the drawing stays empty.</summary>
        public void ReadDwgFile(string fileName, FileShare shareMode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.FileNotFound, fileName);
            }
            Filename = fileName;
        }
    }
}

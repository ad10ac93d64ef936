// Stands in for the host's document collection: opening a drawing file as a new active document.
using System.IO;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentCollection
    {
        public Document Open(string fileName, bool forReadOnly)
        {
            if (!File.Exists(fileName))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.FileNotFound, fileName);
            }
            Document doc = Add(fileName);
            doc.Database.ReadDwgFile(fileName, FileShare.Read, true, string.Empty);
            return doc;
        }
    }
}

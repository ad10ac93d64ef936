// Stands in for the host's automation object: the active drawing takes the commands sent to it.
namespace Autodesk.AutoCAD.Interop
{
    public partial class HostAcadApplication : AcadApplication
    {
        public AcadDocument ActiveDocument => new HostAcadDocument(ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);

        private class HostAcadDocument : AcadDocument
        {
            private readonly ApplicationServices.Document _Document;

            public HostAcadDocument(ApplicationServices.Document document)
            {
                _Document = document;
            }

            /// <summary>The command goes to the drawing's command line, as text sent to it.</summary>
            public void SendCommand(string command)
            {
                _Document.SendStringToExecute(command, true, false, true);
            }
        }
    }
}

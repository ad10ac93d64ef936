// Stands in for the platform's dialog of the object library's pieces.
namespace Ath_CSharp.Dialoge
{
    public partial class ObjLibPieces : DlgBase
    {
        public ObjLibPieces() : base("Objektbibliothek Stückliste")
        {
        }
    }
}

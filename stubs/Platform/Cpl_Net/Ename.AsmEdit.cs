// Stands in for the platform's entity name: its second number (the database's, unused here).
namespace Cpl_Net
{
    public partial class Ename
    {
        public long e1;
    }
}

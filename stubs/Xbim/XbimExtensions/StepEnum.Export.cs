// Stands in for the IFC toolkit's enumeration values as written in a file (.NAME.).
namespace Xbim.XbimExtensions
{
    public partial class StepEnum
    {
        public StepEnum(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The value of a derived attribute, written as *.</summary>
        public static readonly object Derived = new object();
    }
}

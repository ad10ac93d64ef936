// Stands in for the platform's block of the standard block library: the drawing block's name and the name shown.
namespace PLATIUM.Model.Libraries.BlockLibrary
{
    public partial class Block
    {
        public Block(string internalName, string name)
        {
            InternalName = internalName;
            Name = name;
        }

        /// <summary>The name of the block in the drawing.</summary>
        public string InternalName { get; }

        public string Name { get; set; }
    }
}

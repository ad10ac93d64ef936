// Stands in for the platform's further options of an interactive transformation (3D input, highlighting, empty answers), set fluently.
namespace Cpl_Net
{
    public partial class TransformationOptions
    {
        public bool Allows3dCoordinates { get; private set; }

        public bool HighlightsDraggedEntity { get; private set; } = true;

        /// <summary>The category an empty answer is taken as; null when an empty answer cancels.</summary>
        public Category? NullResponse { get; private set; }

        public TransformationOptions InitialFocus() => InitialFocus(true);

        public TransformationOptions Allow3dCoordinates(bool value = true)
        {
            Allows3dCoordinates = value;
            return this;
        }

        public TransformationOptions HighlightDraggedEntity(bool value)
        {
            HighlightsDraggedEntity = value;
            return this;
        }

        public TransformationOptions AllowNullResponse(Category category, bool value = true)
        {
            NullResponse = value ? category : (Category?)null;
            return this;
        }
    }
}

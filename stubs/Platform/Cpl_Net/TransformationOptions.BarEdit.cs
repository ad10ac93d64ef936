// Stands in for the platform's options of an interactive transformation and its result.
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class TransformationOptions
    {
        private readonly Dictionary<Category, string> _Prompts = new Dictionary<Category, string>();

        public bool HasInitialFocus { get; private set; }
        public bool SwitchAllowed { get; private set; }
        public bool Proceeds { get; private set; }
        public bool BasePointSelection { get; private set; }

        public TransformationOptions InitialFocus(bool value)
        {
            HasInitialFocus = value;
            return this;
        }

        public TransformationOptions AllowSwitch(bool value)
        {
            SwitchAllowed = value;
            return this;
        }

        public TransformationOptions Proceed(bool value)
        {
            Proceeds = value;
            return this;
        }

        public TransformationOptions EnableBasePointSelection(bool value)
        {
            BasePointSelection = value;
            return this;
        }

        public TransformationOptions Prompt(Category category, Message message)
        {
            _Prompts[category] = message;
            return this;
        }

        /// <summary>The prompt of the step, or the default text.</summary>
        public string PromptOf(Category category, string defaultText)
        {
            return _Prompts.TryGetValue(category, out string text) ? text : defaultText;
        }
    }

    public partial class TransformationResult
    {
        public TransformationResult(bool canceled, Point3d position, Radians rotation)
        {
            Canceled = canceled;
            Position = position;
            Rotation = rotation;
        }

        public bool Canceled { get; }
        public Point3d Position { get; }
        public Radians Rotation { get; }
    }

    /// <summary>The order of the kinds of transformation the user steps through.</summary>
    public partial class TransformationTypePolicy
    {
        private TransformationTypePolicy(TransformationType[] order)
        {
            Order = order;
        }

        public TransformationType[] Order { get; }

        public static TransformationTypePolicy CreateFromDescriptions(TransformationType[] order)
        {
            return new TransformationTypePolicy((TransformationType[])order.Clone());
        }
    }
}

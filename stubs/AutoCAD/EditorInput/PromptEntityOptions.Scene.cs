// Stands in for the host's options of an entity prompt: the classes it accepts and the message on rejection.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptEntityOptions : PromptOptions
    {
        private readonly List<Type> _Allowed = new List<Type>();

        public PromptEntityOptions(string message) : base(message)
        {
        }

        public string RejectMessage { get; private set; }

        private readonly Dictionary<Type, bool> _Exact = new Dictionary<Type, bool>();

        /// <summary>Whether an object of the type may be picked.</summary>
        public bool Allows(Type type)
        {
            if (_Allowed.Count == 0)
            {
                return true;
            }
            foreach (Type allowed in _Allowed)
            {
                if (_Exact[allowed] ? type == allowed : allowed.IsAssignableFrom(type))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

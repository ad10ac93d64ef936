// Stands in for the host's keywords of a prompt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> _Keywords = new List<Keyword>();

        public int Count => _Keywords.Count;

        public Keyword this[int index] => _Keywords[index];

        /// <summary>The keyword Enter gives; null for none.</summary>
        public string Default { get; set; }

        public void Add(string globalName)
        {
            Add(globalName, globalName, globalName);
        }

        public void Add(string globalName, string localName)
        {
            Add(globalName, localName, localName);
        }

        public void Add(string globalName, string localName, string displayName)
        {
            _Keywords.Add(new Keyword(globalName, localName, displayName));
        }

        public void Clear()
        {
            _Keywords.Clear();
        }

        /// <summary>The keyword the input names (global or local name, case-insensitive), or null.</summary>
        public Keyword Find(string input)
        {
            return _Keywords.FirstOrDefault(k => string.Equals(k.GlobalName, input, StringComparison.OrdinalIgnoreCase) || string.Equals(k.LocalName, input, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The keywords as the prompt shows them, e.g. "[A/B]".</summary>
        public string GetDisplayString(bool showNoDefault)
        {
            if (_Keywords.Count == 0)
            {
                return string.Empty;
            }
            // This stub puts every keyword in the display string, including those whose Visible is
            // false; AutoCAD leaves invisible keywords out of the prompt's keyword list.
            string text = "[" + string.Join("/", _Keywords.Select(k => k.DisplayName)) + "]";
            if (Default != null && !showNoDefault)
            {
                text += " <" + Default + ">";
            }
            return text;
        }

        public IEnumerator<Keyword> GetEnumerator() => _Keywords.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _Keywords.GetEnumerator();
    }
}

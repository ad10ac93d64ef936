// Stands in for the host's overrules: registered per runtime class, they take calls of the objects of that class.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public partial class Overrule : RXObject, IDisposable
    {
        private static readonly List<KeyValuePair<RXClass, Overrule>> _Registered = new List<KeyValuePair<RXClass, Overrule>>();

        /// <summary>
        /// Setting this to false stops no overrule here, because Applicable never reads it, while
        /// AutoCAD calls no overrule while Overruling is false.
        /// </summary>
        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            var entry = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
            if (addAtLast)
            {
                _Registered.Add(entry);
            }
            else
            {
                _Registered.Insert(0, entry);
            }
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            _Registered.RemoveAll(e => e.Key == targetClass && e.Value == overrule);
        }

        public static bool HasOverrule(RXObject subject, Type overruleType)
        {
            return Applicable(subject).Any(o => overruleType.IsInstanceOfType(o));
        }

        public virtual bool IsApplicable(RXObject overruledSubject) => true;

        /// <summary>Gives the highlight call of the entity to the first applicable highlight overrule; false when there is none.</summary>
        internal static bool HighlightBy(Entity entity, bool highlight)
        {
            HighlightOverrule overrule = Applicable(entity).OfType<HighlightOverrule>().FirstOrDefault();
            if (overrule == null)
            {
                return false;
            }
            if (highlight)
            {
                overrule.Highlight(entity, new FullSubentityPath(), false);
            }
            else
            {
                overrule.Unhighlight(entity, new FullSubentityPath(), false);
            }
            return true;
        }

        private static IEnumerable<Overrule> Applicable(RXObject subject)
        {
            foreach (KeyValuePair<RXClass, Overrule> entry in _Registered.ToList())
            {
                if (entry.Key.Type.IsInstanceOfType(subject) && entry.Value.IsApplicable(subject))
                {
                    yield return entry.Value;
                }
            }
        }

        public void Dispose()
        {
        }
    }
}

// Stands in for the host's selection filter: DXF name, block name, layer and colour tests joined by <AND, <OR, <XOR and <NOT.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class SelectionFilter
    {
        private readonly TypedValue[] _Values;

        public SelectionFilter(TypedValue[] values)
        {
            _Values = values ?? new TypedValue[0];
        }

        public TypedValue[] GetFilter() => (TypedValue[])_Values.Clone();

        /// <summary>Whether the entity passes the filter; the top-level tests must all hold.</summary>
        public bool Matches(Entity entity)
        {
            int i = 0;
            List<bool> results = EvaluateGroup(entity, ref i, null);
            return results.TrueForAll(r => r);
        }

        /// <summary>Evaluates tests until the group's closing operator; gives the result of each member.</summary>
        private List<bool> EvaluateGroup(Entity entity, ref int i, string closing)
        {
            var results = new List<bool>();
            while (i < _Values.Length)
            {
                TypedValue tv = _Values[i++];
                if (tv.TypeCode == (int)DxfCode.Operator)
                {
                    string op = Convert.ToString(tv.Value).Trim().ToUpperInvariant();
                    if (op.EndsWith(">"))
                    {
                        if (closing == null || op != closing)
                        {
                            throw new ArgumentException("eInvalidFilter: unexpected " + op);
                        }
                        return results;
                    }
                    string name = op.TrimStart('<');
                    List<bool> members = EvaluateGroup(entity, ref i, name + ">");
                    switch (name)
                    {
                        case "AND":
                            results.Add(members.TrueForAll(r => r));
                            break;
                        case "OR":
                            results.Add(members.Exists(r => r));
                            break;
                        case "XOR":
                            results.Add(members.FindAll(r => r).Count == 1);
                            break;
                        // In this stub, NOT negates the AND of all its members and XOR holds when
                        // exactly one member is true, for any number of members; AutoCAD's filter
                        // grammar gives NOT one operand and XOR two.
                        case "NOT":
                            results.Add(!members.TrueForAll(r => r));
                            break;
                        default:
                            throw new ArgumentException("eInvalidFilter: " + op);
                    }
                }
                else
                {
                    results.Add(Test(entity, tv));
                }
            }
            if (closing != null)
            {
                throw new ArgumentException("eInvalidFilter: missing " + closing);
            }
            return results;
        }

        private static bool Test(Entity entity, TypedValue tv)
        {
            // This stub tests only group codes 0, 8, 2 and 62, and any other code fails the
            // entity; AutoCAD filters on many more group codes and also on relational tests
            // written with -4 operators such as "<" or "=".
            switch (tv.TypeCode)
            {
                case (int)DxfCode.Start:
                    return WildMatch(entity.DxfName, Convert.ToString(tv.Value));
                case (int)DxfCode.LayerName:
                    return WildMatch(entity.Layer, Convert.ToString(tv.Value));
                case (int)DxfCode.BlockName:
                    return entity is BlockReference br && WildMatch(br.Name, Convert.ToString(tv.Value));
                case (int)DxfCode.Color:
                    return entity.ColorIndex == Convert.ToInt32(tv.Value);
                default:
                    return false;
            }
        }

        /// <summary>The host's wild-card match: comma-separated patterns with * ? # @ . and ~ for "not", case-insensitive.</summary>
        public static bool WildMatch(string text, string patterns)
        {
            text = text ?? string.Empty;
            foreach (string pattern in (patterns ?? string.Empty).Split(','))
            {
                bool negate = pattern.StartsWith("~");
                string p = negate ? pattern.Substring(1) : pattern;
                var regex = new System.Text.StringBuilder("^");
                // Brackets and the backquote match only themselves here; AutoCAD wild cards read
                // [...] as a set of characters, [~...] as its complement and ` as an escape for
                // the next character.
                foreach (char c in p)
                {
                    switch (c)
                    {
                        case '*':
                            regex.Append(".*");
                            break;
                        case '?':
                            regex.Append('.');
                            break;
                        case '#':
                            regex.Append("[0-9]");
                            break;
                        case '@':
                            regex.Append("[A-Za-z]");
                            break;
                        case '.':
                            regex.Append("[^A-Za-z0-9]");
                            break;
                        default:
                            regex.Append(Regex.Escape(c.ToString()));
                            break;
                    }
                }
                regex.Append('$');
                bool match = Regex.IsMatch(text, regex.ToString(), RegexOptions.IgnoreCase);
                if (match != negate)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

// Stands in for the platform's bar definition reader: a library record's parts under BT, each with its type and values.
using System;
using Ath_CSharp.Models.Bar;
using Cpl_Net;
using NetBase.Model.General;

namespace Ath_CSharp.Models.BarDefEditor
{
    public partial class BarDefReader
    {
        private readonly Ename _Source;
        private DataItem _Data;

        public BarDefReader(Ename source)
        {
            _Source = source;
        }

        /// <summary>Reads the definition; throws when the record holds no bar definition.</summary>
        public BarDef ReadFromSource()
        {
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, _Source))
            {
                _Data = p.get(null);
            }
            DataItem parts = _Data.get("BT");
            if (parts == null)
            {
                throw new InvalidOperationException("no bar definition");
            }
            lUnit unit = lUnit.kMillimeter;
            _Data.get(new DataKey("", "INSUNIT"), ref unit);
            var definition = new BarDef();
            foreach (var child in parts.Children)
            {
                string key = Convert.ToString(child.Key);
                DataItem data = child.Value;
                var part = new BarPartDef { Key = key, DefinitionUnit = unit };
                string text = null;
                part.GenType = data.get("TYPE", ref text) ? text : null;
                text = null;
                part.ExtendedPartId = data.get("EXT", ref text) ? text : null;
                text = null;
                part.Material = data.get("MAT", ref text) ? text : null;
                text = null;
                part.Label = Label.Parse(data.get("LABEL", ref text) ? text : key);
                text = null;
                if (data.get("CUT", ref text))
                {
                    part.Cut = new CutClass(text);
                }
                Matrix3d m = null;
                if (data.get("MTX", ref m) && m != null)
                {
                    part.Matrix = m;
                }
                Vertex2Array contour = null;
                if (data.get("REGION", ref contour) && contour != null)
                {
                    part.Contour = contour;
                }
                definition.Parts[key] = part;
            }
            return definition;
        }

        /// <summary>A copy of the part's object data, or null.</summary>
        public DataItem GetPartGenData(string key)
        {
            return _Data?.get(new DataKey("BT", key));
        }
    }
}

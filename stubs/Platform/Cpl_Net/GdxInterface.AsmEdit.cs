// Stands in for the platform's display list of a preview.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    /// <summary>A display list the preview draws: what was asked for, with its data.</summary>
    public partial class GdxInterface
    {
        public GdxInterface(string type, DataItem data, DataItem parameters)
        {
            Type = type;
            Data = data;
            Parameters = parameters;
        }

        public string Type { get; }
        public DataItem Data { get; }
        public DataItem Parameters { get; }
    }
}

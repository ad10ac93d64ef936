/*
 * Holds one exportable node (its kind, name, attribute map, solid/colour pairs and transform list)
 * plus child nodes forming a tree. Callers build the tree by attaching each child with AddSubItem,
 * and the constructor keeps the passed collections by reference.
 */
using Cpl_Net;
using System.Collections.Generic;

namespace RalvoNor.Model.Ifc
{
	public class ExportObject
	{
		#region Private fields



		/// <summary>
		/// Created once and never replaced, so SubItems always returns this same list.
		/// </summary>
		private readonly List<ExportObject> _SubItems = new List<ExportObject>();

		#endregion

		#region Internal properties
		internal string Label { get; set; } = "";
		#endregion

		#region Constructor
		public ExportObject(string objName, ExportObjectType objType, Dictionary<string, string> attributes, List<KeyValuePair<Color, Ename>> solidsAndColors, List<Matrix3d> matrix)
		{
			ObjType = objType;
			Attributes = attributes;
			SolidsAndColors = solidsAndColors;
			Name = objName;
			BgrMatrix = matrix;
		}


		#endregion

		#region Internal properties
		internal ExportObjectType ObjType { get; }
		internal Dictionary<string, string> Attributes { get; }
		internal string Name { get; }
		internal List<Matrix3d> BgrMatrix { get; }
		internal List<KeyValuePair<Color, Ename>> SolidsAndColors { get; }
		internal string AssemblyName { get; set; }
		internal List<ExportObject> SubItems
		{
			get
			{
				return _SubItems;
			}
		}

		internal int LastAssembly { get; set; }
		internal double Transparency { get; set; }
		#endregion

		#region Internal Methods
		/// <summary>
		/// Matching is exact and case-sensitive: "BAR" gives BAR, while "bar", null or any unlisted
		/// tag falls to Unknown.
		/// </summary>
		internal static ExportObjectType StringToType(string s)
		{
			switch (s)
			{
				case "BAR":
					return ExportObjectType.BAR;
				case "BUILD":
					return ExportObjectType.BUILD;
				case "PANEL":
					return ExportObjectType.PANEL;
				case "ELEM":
					return ExportObjectType.ELEM;
				case "FRONT":
					return ExportObjectType.FRONT;
				case "LOGI_ELEM":
					return ExportObjectType.LOGI_ELEM;
				case "GROUP":
					return ExportObjectType.GROUP;
				case "SOLID":
					return ExportObjectType.SOLID;
				case "ESHEET":
					return ExportObjectType.ESHEET;
				case "EXTR":
					return ExportObjectType.EXTR;
				case "DIN":
					return ExportObjectType.DIN;
				case "BGR":
					return ExportObjectType.BGR;
				default:
					return ExportObjectType.Unknown;
			}
		}

		/// <summary>
		/// Appends in call order; a child added twice appears twice.
		/// </summary>
		internal void AddSubItem(ExportObject SubItem)
		{
			_SubItems.Add(SubItem);
		}
		#endregion
	}
}

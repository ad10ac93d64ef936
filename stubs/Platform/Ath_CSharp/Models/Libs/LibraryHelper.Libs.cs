// Stands in for the platform's library type mappings: type strings of the stored records, library types and object kinds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ath_CSharp.Models.Libs
{
    public static partial class LibraryHelper
    {
        /// <summary>Each library's type string, as its records and configuration keys carry it.</summary>
        private static readonly Dictionary<LibraryType, string> _TypeStrings = new Dictionary<LibraryType, string>
        {
            { LibraryType.ESHEET, "ESHEET" },
            { LibraryType.BAR, "BAR" },
            { LibraryType.DRILL, "DRILL" },
            { LibraryType.BANISTER, "BANISTER" },
            { LibraryType.PIPE, "PIPE" },
            { LibraryType.OBSTACLE, "OBSTACLE" },
            { LibraryType.CSHEET, "CSHEET" },
            { LibraryType.WORK, "WORK" },
            { LibraryType.HOLE, "HOLE" },
            { LibraryType.ELEM, "ELEM" },
            { LibraryType.HALF, "HALF" },
            { LibraryType.GRID, "GRID" },
            { LibraryType.REGION, "REGION" },
            { LibraryType.BGR_OBJECT, "BGR" },
            { LibraryType.JOIN, "JOIN" },
            { LibraryType.STAIR, "STAIR" },
            { LibraryType.LEADER, "LEADER" },
            { LibraryType.FLOOR, "FLOOR" },
            { LibraryType.RASTER, "RASTER" },
            { LibraryType.SCORD, "SCORD" },
            { LibraryType.JOIN_TYPE, "JOIN_TYPE" },
            { LibraryType.PANEL, "PANEL" },
            { LibraryType.SURFACE, "SURFACE" },
            { LibraryType.APPENDIX, "APPENDIX" },
            { LibraryType.WALL, "WALL" },
            { LibraryType.Symbol, "SYMBOL" },
            { LibraryType.Text, "TEXT" },
            { LibraryType.Leader2, "LEADER2" },
            { LibraryType.Macros, "MACRO" },
            { LibraryType.DXF, "DXF" },
            { LibraryType.GenericLibrary, "GENERIC" },
            { LibraryType.BgrCatalogue, "BGR_CATALOGUE" },
            { LibraryType.TBAR, "TBAR" },
            { LibraryType.TBARCABLECHANNEL, "TBARCABLECHANNEL" },
            { LibraryType.TBARCABLECHANNELMOUNTED, "TBARCABLECHANNELMOUNTED" },
            { LibraryType.TBGR, "TBGR" },
            { LibraryType.TELEM, "TELEM" },
            { LibraryType.TPLAT, "TPLAT" },
            { LibraryType.TWAND, "TWAND" },
        };

        /// <summary>The object kind a type string names (a library's type string or a record's sub-type).</summary>
        private static readonly Dictionary<string, LibraryObjectType> _ObjectTypes = new Dictionary<string, LibraryObjectType>(StringComparer.OrdinalIgnoreCase)
        {
            { "BAR", LibraryObjectType.Bar },
            { "BGR", LibraryObjectType.BGR },
            { "BGR_CODE", LibraryObjectType.BgrCode },
            { "PANEL", LibraryObjectType.Panel },
            { "ELEM", LibraryObjectType.Element },
            { "REGION", LibraryObjectType.Section },
            { "ESHEET", LibraryObjectType.ESheet },
            { "CSHEET", LibraryObjectType.CSheet },
            { "JOIN", LibraryObjectType.Join },
            { "RASTER", LibraryObjectType.Raster },
            { "STAIR", LibraryObjectType.Stair },
            { "WORK", LibraryObjectType.WorkObject },
            { "DRILL", LibraryObjectType.Drill },
            { "EXTR", LibraryObjectType.ExtSheet },
            { "APPENDIX", LibraryObjectType.ExtSheet },
            { "ORGANIZER", LibraryObjectType.Organizer },
            { "BANISTER", LibraryObjectType.Banister },
            { "PIPE", LibraryObjectType.Pipe },
            { "OBSTACLE", LibraryObjectType.Obstacle },
            { "HOLE", LibraryObjectType.Hole },
            { "GRID", LibraryObjectType.Grid },
            { "FLOOR", LibraryObjectType.Floor },
            { "FRONT", LibraryObjectType.Floor },
            { "SCORD", LibraryObjectType.SCord },
            { "JOIN_TYPE", LibraryObjectType.JoinType },
            { "SURFACE", LibraryObjectType.Surface },
            { "WALL", LibraryObjectType.Wall },
            { "SYMBOL", LibraryObjectType.Symbol },
            { "TEXT", LibraryObjectType.Text },
            { "LEADER", LibraryObjectType.Leader },
            { "LEADER2", LibraryObjectType.Markup },
            { "MARKUP", LibraryObjectType.Markup },
            { "MACRO", LibraryObjectType.Macro },
            { "DXF", LibraryObjectType.Dxf },
            { "EDGE", LibraryObjectType.Edge },
            { "HALF", LibraryObjectType.Profile },
            { "PROFILE", LibraryObjectType.Profile },
            { "BLECH", LibraryObjectType.SurBlech },
            { "FOLIE", LibraryObjectType.Strip },
            { "SILIKON", LibraryObjectType.Joint3D },
            { "CSSYM", LibraryObjectType.Profile },
            { "DM", LibraryObjectType.DM },
            { "CHAMFER", LibraryObjectType.Chamfer },
            { "RABBET", LibraryObjectType.Rabbet },
            { "MILL", LibraryObjectType.Mill },
            { "TENON", LibraryObjectType.Tenon },
            { "TASKBAND", LibraryObjectType.Taskband },
            { "VCUT", LibraryObjectType.VCut },
        };

        /// <summary>The library each object kind is kept in.</summary>
        private static readonly Dictionary<LibraryObjectType, LibraryType> _Libraries = new Dictionary<LibraryObjectType, LibraryType>
        {
            { LibraryObjectType.Bar, LibraryType.BAR },
            { LibraryObjectType.BGR, LibraryType.BGR_OBJECT },
            { LibraryObjectType.BgrCode, LibraryType.BGR_OBJECT },
            { LibraryObjectType.Panel, LibraryType.PANEL },
            { LibraryObjectType.Element, LibraryType.ELEM },
            { LibraryObjectType.Section, LibraryType.REGION },
            { LibraryObjectType.ESheet, LibraryType.ESHEET },
            { LibraryObjectType.CSheet, LibraryType.CSHEET },
            { LibraryObjectType.Join, LibraryType.JOIN },
            { LibraryObjectType.Raster, LibraryType.RASTER },
            { LibraryObjectType.Stair, LibraryType.STAIR },
            { LibraryObjectType.WorkObject, LibraryType.WORK },
            { LibraryObjectType.Drill, LibraryType.DRILL },
            { LibraryObjectType.ExtSheet, LibraryType.APPENDIX },
            { LibraryObjectType.Organizer, LibraryType.APPENDIX },
            { LibraryObjectType.Banister, LibraryType.BANISTER },
            { LibraryObjectType.Pipe, LibraryType.PIPE },
            { LibraryObjectType.Obstacle, LibraryType.OBSTACLE },
            { LibraryObjectType.Hole, LibraryType.HOLE },
            { LibraryObjectType.Grid, LibraryType.GRID },
            { LibraryObjectType.Floor, LibraryType.FLOOR },
            { LibraryObjectType.SCord, LibraryType.SCORD },
            { LibraryObjectType.JoinType, LibraryType.JOIN_TYPE },
            { LibraryObjectType.Surface, LibraryType.SURFACE },
            { LibraryObjectType.Wall, LibraryType.WALL },
            { LibraryObjectType.Symbol, LibraryType.Symbol },
            { LibraryObjectType.Text, LibraryType.Text },
            { LibraryObjectType.Leader, LibraryType.LEADER },
            { LibraryObjectType.Markup, LibraryType.Leader2 },
            { LibraryObjectType.Macro, LibraryType.Macros },
            { LibraryObjectType.Dxf, LibraryType.DXF },
            { LibraryObjectType.Edge, LibraryType.SURFACE },
            { LibraryObjectType.SurBlech, LibraryType.HALF },
            { LibraryObjectType.Strip, LibraryType.HALF },
            { LibraryObjectType.Profile, LibraryType.HALF },
            { LibraryObjectType.Chamfer, LibraryType.HALF },
            { LibraryObjectType.Rabbet, LibraryType.HALF },
            { LibraryObjectType.Mill, LibraryType.HALF },
            { LibraryObjectType.Tenon, LibraryType.HALF },
            { LibraryObjectType.Taskband, LibraryType.HALF },
            { LibraryObjectType.Joint3D, LibraryType.HALF },
            { LibraryObjectType.DM, LibraryType.HALF },
            { LibraryObjectType.VCut, LibraryType.HALF },
        };

        public static string ToStringType(this LibraryType type)
        {
            string text;
            return _TypeStrings.TryGetValue(type, out text) ? text : string.Empty;
        }

        public static string ToStringType(LibraryObjectType type) => ToStringType(ToLibraryType(type));

        public static string ToLibraryStringType(this LibraryObjectType type) => ToStringType(ToLibraryType(type));

        /// <summary>The library of a type string: a library's own or an object kind's; None for an unknown string.</summary>
        public static LibraryType ToLibraryType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return LibraryType.None;
            }
            foreach (var pair in _TypeStrings)
            {
                if (string.Equals(pair.Value, type, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }
            return ToLibraryType(ToObjectType(type));
        }

        public static LibraryType ToLibraryType(this LibraryObjectType type)
        {
            LibraryType lib;
            return _Libraries.TryGetValue(type, out lib) ? lib : LibraryType.None;
        }

        /// <summary>The object kind of a type string; Unknown for a string no kind has.</summary>
        public static LibraryObjectType ToObjectType(string type)
        {
            LibraryObjectType kind;
            if (string.IsNullOrEmpty(type))
            {
                return LibraryObjectType.Unknown;
            }
            return _ObjectTypes.TryGetValue(type, out kind) ? kind : LibraryObjectType.Unknown;
        }

        /// <summary>The kind of a leader record by its sub-type: a plain leader or a markup.</summary>
        public static LibraryObjectType LeaderSubTypeToObjectType(string subType)
        {
            return string.Equals(subType, "LEADER", StringComparison.OrdinalIgnoreCase) ? LibraryObjectType.Leader : LibraryObjectType.Markup;
        }

        /// <summary>Whether the definition keeps its label and order in its own header (not in a GEN block).</summary>
        public static bool IsEditable(LibraryObjectType type)
        {
            return type != LibraryObjectType.None && type != LibraryObjectType.Unknown
                && type != LibraryObjectType.Panel && type != LibraryObjectType.Markup
                && ToLibraryType(type) != LibraryType.HALF;
        }

        /// <summary>Sets how the platform's imports and exports treat an entry that exists already.</summary>
        public static void SetOwrite(OWrite mode)
        {
            Cpl_Net.Main.libOwriteSet((int)mode);
        }
    }
}

// Stands in for the platform's norm profile data: materials, norm series and the properties of one profile.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PLATIUM.Model.Data.Objects.HVac
{
    public partial class Material
    {
        public Material(string name, double density)
        {
            Name = name;
            Density = density;
        }

        public string Name { get; }

        /// <summary>kg/m³.</summary>
        public double Density { get; }

        public static IList<Material> Norm { get; } = new List<Material> { new Material("Steel", 7850), new Material("Aluminium", 2700) };
    }

}

namespace PLATIUM.Model.Geometry
{
    using PLATIUM.Model.Data.Objects.HVac;

    /// <summary>A norm series of hollow sections in a material, sizes as "WxHxT" in mm.</summary>
    public partial class MaterialProfiles
    {
        public MaterialProfiles(string name, string materialName, params string[] sizes)
        {
            Name = name;
            MaterialName = materialName;
            Sizes = sizes;
        }

        public string Name { get; }
        public string MaterialName { get; }
        public IList<string> Sizes { get; }

        public static IList<MaterialProfiles> Norm { get; } = new List<MaterialProfiles>
        {
            new MaterialProfiles("RHS", "Steel", "40x20x2", "50x30x3", "60x40x3", "80x40x4"),
            new MaterialProfiles("SHS", "Steel", "30x30x2", "40x40x3", "50x50x4"),
            new MaterialProfiles("RR", "Aluminium", "40x20x2", "50x30x2", "60x40x3"),
        };
    }

}

namespace PLATIUM.Model.Definitions.Properties
{
    using PLATIUM.Model.Data.Objects.HVac;

    /// <summary>Section values of a rectangular hollow profile.</summary>
    public partial class ProfileProperties
    {
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double Thickness { get; private set; }

        /// <summary>Cross-section area in mm².</summary>
        public double Area => Width * Height - (Width - 2 * Thickness) * (Height - 2 * Thickness);

        /// <summary>Mass per metre in kg.</summary>
        public double MassPerMetre { get; private set; }

        /// <summary>The properties of a "WxHxT" designation in the material.</summary>
        public static ProfileProperties FromDesignation(string designation, Material material)
        {
            string[] parts = (designation ?? string.Empty).Split('x');
            if (parts.Length != 3)
            {
                throw new ArgumentException("not a WxHxT designation: " + designation);
            }
            var p = new ProfileProperties
            {
                Width = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Height = double.Parse(parts[1], CultureInfo.InvariantCulture),
                Thickness = double.Parse(parts[2], CultureInfo.InvariantCulture),
            };
            p.MassPerMetre = p.Area * 1e-6 * (material?.Density ?? 0.0);
            return p;
        }
    }
}

// Stands in for the platform's dialog of auxiliary constructions: it asks the scene for baseline, width and slope and keeps them in its part, in mm.
using System;
using Cpl_Net;

namespace Ath_CSharp.VMs.Ath_K3DForm
{
    public abstract partial class AuxiliaryConstrVM : NetBase.VMs.CommandVM
    {
        public AuxiliaryConstructionPartVM CurrentPartVM { get; } = new AuxiliaryConstructionPartVM();

        /// <summary>A distance from the drawing; negative for none.</summary>
        public abstract double GetDistance(string promptText);

        public abstract Radians GetAngle(string promptText);

        /// <summary>A baseline starting at the origin and the side the construction lies on; null for none.</summary>
        public abstract Tuple<VertexArray, Orientation> GetBaseline();

        /// <summary>The dialog's "pick baseline" button.</summary>
        public void PickBaseline()
        {
            Tuple<VertexArray, Orientation> baseline = GetBaseline();
            if (baseline != null)
            {
                baseline.Item1.transformBy(new Matrix3d().setToScaling(ToMillimeters(1.0)));
                CurrentPartVM.Baseline = baseline.Item1;
                CurrentPartVM.Side = baseline.Item2;
            }
        }

        /// <summary>The dialog's "pick width" button.</summary>
        public void PickWidth()
        {
            double width = GetDistance(Cpl_Net.Main.msgGet("AUX_CONSTR_WIDTH", "Breite"));
            if (width >= 0)
            {
                CurrentPartVM.Width = ToMillimeters(width);
            }
        }

        /// <summary>The dialog's "pick slope" button; a cancelled pick keeps the previous slope.</summary>
        public void PickSlope()
        {
            try
            {
                CurrentPartVM.Slope = GetAngle(Cpl_Net.Main.msgGet("AUX_CONSTR_SLOPE", "Neigung"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>A length in the drawing's unit, in mm.</summary>
        private static double ToMillimeters(double length)
        {
            Cpl_Net.Main.acad_unit_cv(ref length, Cpl_Net.Main.acadUnitGet(), lUnit.kMillimeter);
            return length;
        }
    }
}

// Stands in for the platform's dialog of auxiliary constructions: it asks the scene for baseline, width and slope and keeps them in its part.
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
                CurrentPartVM.Width = width;
            }
        }

        /// <summary>The dialog's "pick slope" button.</summary>
        public void PickSlope()
        {
            CurrentPartVM.Slope = GetAngle(Cpl_Net.Main.msgGet("AUX_CONSTR_SLOPE", "Neigung"));
        }

        /// <summary>The dialog's OK and Cancel buttons.</summary>
        public void Close(bool ok)
        {
            CompleteAction?.Invoke(ok ? (int)PLATIUM.ViewModels.Core.DialogReturnValues.OK : (int)PLATIUM.ViewModels.Core.DialogReturnValues.Cancel);
        }
    }
}

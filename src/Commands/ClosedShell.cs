namespace RalvoNor.Commands
{
    using System.Collections.Generic;

    /// <summary>
    /// The faces of one closed shell, by their STEP ids.
    /// </summary>
    internal class ClosedShell
    {
        internal ClosedShell(List<StepId> faceIds)
        {
            this.FaceIds = faceIds;
        }

        internal IEnumerable<StepId> FaceIds { get; }
    }
}

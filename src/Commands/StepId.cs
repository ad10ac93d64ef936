namespace RalvoNor.Commands
{
    /// <summary>
    /// The instance name of one STEP record; written as "#n".
    /// </summary>
    internal class StepId
    {
        internal StepId(int number)
        {
            this.Number = number;
        }

        internal int Number { get; }

        public override string ToString()
        {
            return "#" + this.Number;
        }
    }

    /// <summary>
    /// Hands out the instance names of one STEP file in increasing order, starting at #1.
    /// </summary>
    internal class StepIdPool
    {
        private int _Last;

        internal StepId GetNext()
        {
            this._Last++;
            return new StepId(this._Last);
        }
    }
}

namespace ZaltaRo.Contracts.Cutting
{
    /// <summary>
    /// Wire format a cutter expects.
    /// </summary>
    public enum WireFormat
    {
        /// <summary>
        /// Values are explicit because the numbers go on the wire; append new formats instead of
        /// renumbering.
        /// </summary>
        ZeroPlotterPtl = 0,
        AlviNiaHpglAscii = 1,
        AlphaSkinCutText = 2
    }
}

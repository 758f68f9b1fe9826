namespace ZaltaRo.Contracts.Enums
{
    /// <summary>
    /// Enumeration of cut types
    /// </summary>
    public enum CutTypeId
    {
        /// <summary>
        /// Auto-cutting - determined by device/membrane settings
        /// </summary>
        AUTO = 0,

        /// <summary>
        /// Extra Small (XS) - Extra small elements
        /// </summary>
        XS = 1,

        /// <summary>
        /// Small (S) - Small elements
        /// </summary>
        S = 2,

        /// <summary>
        /// Medium (M) - Medium elements
        /// </summary>
        M = 3,

        /// <summary>
        /// Large (L) - Large elements
        /// </summary>
        L = 4,

        /// <summary>
        /// Extra Large (XL) - Extra large elements
        /// </summary>
        XL = 5
    }
}

namespace ZaltaRo.Contracts.Enums
{
    /// <summary>Filter for the print-event / error analytics boards.</summary>
    public enum PrintAnalyticsOutcomeFilter
    {
        /// <summary>Both outcomes (status filter omitted).</summary>
        All = 0,

        /// <summary>Completed prints only (success board).</summary>
        Completed = 1,

        /// <summary>Failed prints only (error board).</summary>
        Failed = 2
    }
}

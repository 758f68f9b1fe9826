namespace ZaltaRo.Contracts.Enums
{
    /// <summary>Terminal result of a membrane print attempt (one PrintEvent row).</summary>
    public enum PrintEventOutcome
    {
        /// <summary>Physical job finished successfully.</summary>
        Completed = 0,

        /// <summary>Print finished with failure or cancel-after-release.</summary>
        Failed = 1,

        /// <summary>Operator cancelled before release.</summary>
        Cancelled = 2,

        /// <summary>Pre-check conflict; no physical print.</summary>
        CannotPrint = 3,

        /// <summary>Reservation, ack, or job runtime timeout.</summary>
        TimedOut = 4,

        /// <summary>Agent or operator hub/socket failure before completion.</summary>
        DeliveryFailed = 5
    }
}

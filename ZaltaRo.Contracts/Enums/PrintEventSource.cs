namespace ZaltaRo.Contracts.Enums
{
    /// <summary>Which UI/client flow owned the print job.</summary>
    public enum PrintEventSource
    {
        /// <summary>Tenant /print operator screen.</summary>
        Web = 0,

        /// <summary>Desktop agent hub command.</summary>
        Agent = 1,

        /// <summary>External partner-facing API.</summary>
        ExternalApi = 2
    }
}

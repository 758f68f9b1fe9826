namespace ZaltaRo.Contracts.Requests
{
    /// <summary>
    /// Defines the type of client application.
    /// </summary>
    public enum ClientType
    {
        /// <summary>
        /// Implicit values Web = 0 and Agent = 1; keep this order.
        /// </summary>
        Web,        // Browser
        Agent       // Desktop
    }
}

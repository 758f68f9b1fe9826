namespace ZaltaRo.Agent.Constants;

/// <summary>Pieces of addresses that the agent joins itself.</summary>
public static class ApiRoutes
{
    public const string HttpsPrefix = "https://";
    public const string HttpPrefix = "http://";
    public const string SegmentSeparator = "/";
}

namespace ZaltaRo.Contracts.AgentCommands;

/// <summary>Execution state streamed from the agent for a dispatched command.</summary>
public enum AgentCommandExecutionStatus
{
    /// <summary>Work is still in progress.</summary>
    Progress = 0,

    /// <summary>Command finished successfully.</summary>
    Completed = 1,

    /// <summary>Command finished with an error.</summary>
    Failed = 2,

    /// <summary>Print was blocked by a pre-check conflict.</summary>
    CannotPrint = 3
}

/// <summary>SignalR method names on the agent hub.</summary>
public static class AgentHubMethods
{
    /// <summary>Relay client sends a command to an agent.</summary>
    public const string ReceiveCommand = "ReceiveCommand";

    /// <summary>Agent streams execution status back to relay clients.</summary>
    public const string CommandResult = "CommandResult";

    /// <summary>Agent registers itself with the hub.</summary>
    public const string RegisterAgent = "RegisterAgent";
}

/// <summary>Command names exchanged between web/API and desktop agent.</summary>
public static class AgentCommandNames
{
    /// <summary>Connectivity check.</summary>
    public const string Ping = "Ping";

    /// <summary>Shows a message box on the agent UI.</summary>
    public const string ShowMessage = "ShowMessage";

    /// <summary>Membrane file print.</summary>
    public const string PrintLecaloFile = "PrintLecaloFile";

    /// <summary>Returns agent UI status snapshot.</summary>
    public const string GetApplicationStatus = "GetApplicationStatus";
}

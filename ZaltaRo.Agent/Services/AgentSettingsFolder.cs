namespace ZaltaRo.Agent.Services;

/// <summary>The agent's per-user settings folder, where the catalog preferences are kept too.</summary>
public static class AgentSettingsFolder
{
    public static string PathOf(string fileName)
    {
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZaltaRo", "Agent");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, fileName);
    }
}

// Stand-in for the agent's hidden strings (ph.tm): the project's own strings are hidden and are
// not decoded here. Each member returns only its own name.
namespace ph;

public static class tm
{
    public static string CE() => nameof(CE);
    public static string Ce() => nameof(Ce);
    public static string cz() => nameof(cz);
    public static string DA() => nameof(DA);
    public static string Da() => nameof(Da);
    public static string DB() => nameof(DB);
    public static string Db() => nameof(Db);
    public static string DC() => nameof(DC);
    public static string Dc() => nameof(Dc);
    public static string DD() => nameof(DD);
    public static string Dd() => nameof(Dd);
}

using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Agent.ViewModels;

/// <summary>A cut type with its label, as the print pages list them.</summary>
public sealed record CutTypeOption(CutTypeId Value, string Label)
{
    public override string ToString() => Label;
}

/// <summary>A material choice; Id is null for "no material".</summary>
public sealed record MaterialOption(int? Id, string Name)
{
    public override string ToString() => Name;
}

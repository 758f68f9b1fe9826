namespace ZaltaRo.Contracts.Cutting;

/// <summary>
/// One cutter of the catalog: its id (see <see cref="CutterIds"/>), name and the wire format its
/// jobs are prepared in.
/// </summary>
public class CutterDescriptorDto
{
    public string Id { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public WireFormat WireFormat { get; init; }
}

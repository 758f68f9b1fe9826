/*
 * Membrane record under a model, with a name, an optional display name, size and X/Y kept as
 * strings, a file count, and nullable enum attributes for finish, cover, logo, feature, variant
 * and pattern size.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class LecaloMembraneDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string Size { get; set; } = string.Empty;
    public string X { get; set; } = string.Empty;
    public string Y { get; set; } = string.Empty;
    /// <summary>
    /// A new instance is visible unless set otherwise.
    /// </summary>
    public bool IsVisible { get; set; } = true;
    public string? ImagePath { get; set; }
    public int LecaloModelId { get; set; }
    public int FilesCount { get; set; }
    public MembraneFinish? Finish { get; set; }
    public MembraneCover? Cover { get; set; }
    public MembraneLogo? Logo { get; set; }
    public MembraneFeature? Feature { get; set; }
    public MembraneVariant? Variant { get; set; }
    public MembranePatternSize? PatternSize { get; set; }
}

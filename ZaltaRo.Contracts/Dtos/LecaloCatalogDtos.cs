/*
 * Catalog records for categories, brands and membrane files, plus a membrane detail that extends
 * LecaloMembraneDto with model and brand names and its file list. Categories and brands carry an
 * optional image path, a visibility flag defaulting to true, and a count of their children.
 */
namespace ZaltaRo.Contracts.Dtos;

public class LecaloCategoryDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsVisible { get; set; } = true;
    public string? ImagePath { get; set; }
    public int BrandsCount { get; set; }
}

public class LecaloBrandDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsVisible { get; set; } = true;
    public string? ImagePath { get; set; }
    /// <summary>
    /// Links the brand to its category's Id.
    /// </summary>
    public int LecaloCategoryId { get; set; }
    public int ModelsCount { get; set; }
}

/// <summary>
/// A membrane with the names of its model and brand and its cutting files.
/// </summary>
public class LecaloMembraneDetailDto : LecaloMembraneDto
{
    public string LecaloModelName { get; set; } = string.Empty;
    public string LecaloBrandName { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty array when no files are given.
    /// </summary>
    public IReadOnlyList<LecaloMembraneFileDto> Files { get; set; } = Array.Empty<LecaloMembraneFileDto>();
}

public class LecaloMembraneFileDto
{
    public int Id { get; set; }
    /// <summary>
    /// Links the file to its membrane's Id.
    /// </summary>
    public int LecaloMembraneId { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string FilePath { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}

/*
 * Two views of a defect reason: the short pick form and the full form with description, active
 * flag and sort order.
 */
namespace ZaltaRo.Contracts.Dtos;

/// <summary>An active defect reason as operators pick it.</summary>
public class DefectReasonDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

public class DefectReasonDetailDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    /// <summary>
    /// Defaults to true when the value is missing from the input.
    /// </summary>
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
}

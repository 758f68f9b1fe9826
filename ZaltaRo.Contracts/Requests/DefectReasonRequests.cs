/*
 * Create and update bodies for a defect reason with the same fields; IsActive defaults to true
 * when left out.
 */
namespace ZaltaRo.Contracts.Requests;

public class CreateDefectReasonRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
}

public class UpdateDefectReasonRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
}

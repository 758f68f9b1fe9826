/*
 * A company record; IsActive stays true when the sender leaves it out.
 */
namespace ZaltaRo.Contracts.Dtos;

public class CompanyDto
{
    public int Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public bool IsActive { get; init; } = true;
    public DateTime CreatedAt { get; init; }
}

/*
 * Support ticket records: a list item with subject, status and times, a detail that adds its
 * messages, and single messages where IsFromSupport marks support's replies.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Dtos;

public class SupportTicketListItemDto
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string? UserEmail { get; set; }
    public string Subject { get; set; } = string.Empty;
    public SupportTicketStatus Status { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
}

public class SupportTicketDetailDto : SupportTicketListItemDto
{
    /// <summary>
    /// Starts as an empty array when not given.
    /// </summary>
    public IReadOnlyList<SupportTicketMessageDto> Messages { get; set; } = Array.Empty<SupportTicketMessageDto>();
}

public class SupportTicketMessageDto
{
    public int UserId { get; set; }
    public bool IsFromSupport { get; set; }
    public string Body { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}

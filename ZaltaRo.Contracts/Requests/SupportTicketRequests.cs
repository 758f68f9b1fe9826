/*
 * Request bodies for creating a support ticket, adding a message to a ticket and changing a
 * ticket's status.
 */
namespace ZaltaRo.Contracts.Requests;

public class AddSupportMessageRequest
{
    public string Body { get; set; } = string.Empty;
}

public class UpdateSupportTicketStatusRequest
{
    public Enums.SupportTicketStatus Status { get; set; }
}

public class CreateSupportTicketRequest
{
    public string Subject { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
}

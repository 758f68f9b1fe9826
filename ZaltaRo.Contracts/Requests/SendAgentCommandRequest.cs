/*
 * Names a command and carries an optional payload and app instance id.
 */
namespace ZaltaRo.Contracts.Requests;

public class SendAgentCommandRequest
{
    public string CommandName { get; set; } = string.Empty;
    public object? Payload { get; set; }
    public Guid? AppInstanceId { get; set; }
}

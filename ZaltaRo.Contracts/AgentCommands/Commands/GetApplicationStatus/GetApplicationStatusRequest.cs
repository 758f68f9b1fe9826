/*
 * Request body for the application status command; it carries no parameters.
 */
namespace ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus
{
    public class GetApplicationStatusRequest
    {
    }
}

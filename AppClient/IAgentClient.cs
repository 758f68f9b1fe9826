/*
 * Registers a desktop agent, lists locations and agents, refreshes agent tokens, and queries or
 * commands a single agent instance identified by its app-instance Guid. The calls differ in their
 * result shape: some wrap results in Result, others return the response type directly. Only some
 * of them accept a cancellation token.
 */
using ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;

namespace AppClient
{
    public interface IAgentClient
    {
        Task<Result<bool>> Register(RegisterDesktopRequest request);
        Task<Result<IReadOnlyList<LocationDto>>> GetLocations(CancellationToken cancellationToken = default);
        Task<LoginResponse> Refresh(AgentRefreshRequest request);
        Task<IReadOnlyList<AgentSummary>> ListAgents();
        Task<AgentSummary> GetMe(Guid appInstanceId, CancellationToken cancellationToken = default);
        Task<GetApplicationStatusResponse> GetApplicationStatus(Guid appInstanceId, CancellationToken cancellationToken = default);
        Task<AgentPingResultDto> PingAgent(Guid appInstanceId, CancellationToken cancellationToken = default);
        Task<Result<bool>> SendCommand(SendAgentCommandRequest request);
    }
}

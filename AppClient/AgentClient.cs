/*
 * Wraps the agent endpoints for desktop registration, token refresh, agent listing, and
 * per-instance status, ping and command calls. Per-instance lookups identify the instance by a
 * Guid sent as the appInstanceId query value. Registration, refresh and commands post a request
 * body instead. Register, GetLocations and SendCommand read their replies as Result, while
 * refresh, listing, GetMe, status and ping deserialize straight into their own response types.
 */
using ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;
using ZaltaRo.Contracts.Responses;
using ZaltaRo.Contracts.Dtos;

namespace AppClient
{
    public class AgentClient : IAgentClient
    {
        #region Fields

        private ApiClient _client;

        #endregion

        #region Constructors

        public AgentClient(ApiClient client) => _client = client;

        #endregion

        #region Public Methods

        /// <summary>
        /// Register, Refresh, ListAgents and SendCommand take no cancellation token and pass none
        /// to Request, so callers cannot cancel them through this class.
        /// </summary>
        public async Task<Result<bool>> Register(RegisterDesktopRequest request) =>
            await _client.Request<Dictionary<string, object>, Result<bool>>(
                    MethodEnum.Post, "api/agent/register",
                    body: request);

        public Task<Result<IReadOnlyList<LocationDto>>> GetLocations(CancellationToken cancellationToken = default)
        {
            return _client.Request<Dictionary<string, object>, Result<IReadOnlyList<LocationDto>>>(MethodEnum.Get, "api/agent/locations", cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Refresh reads a bare LoginResponse rather than a Result. That matches
        /// AuthClient.Refresh, but this call uses the agent path and an agent-specific request.
        /// </summary>
        public async Task<LoginResponse> Refresh(AgentRefreshRequest request) =>
                        await _client.Request<Dictionary<string, object>, LoginResponse>(
                                MethodEnum.Post, "api/agent/refresh",
                                body: request);

        public async Task<IReadOnlyList<AgentSummary>> ListAgents() =>
            await _client.Request<Dictionary<string, object>, IReadOnlyList<AgentSummary>>(MethodEnum.Get, "api/agent/list");

        public async Task<AgentSummary> GetMe(Guid appInstanceId, CancellationToken cancellationToken = default)
        {
            // The Guid goes into the query as an object, and ApiClient.Request decides how it is
            // written as text.
            var queryParams = new Dictionary<string, object>
            {
                { "appInstanceId", appInstanceId }
            };

            return await _client.Request<Dictionary<string, object>, AgentSummary>(
                MethodEnum.Get, "api/agent/me",
                queryParams: queryParams,
                cancellationToken: cancellationToken);
        }

        public async Task<GetApplicationStatusResponse> GetApplicationStatus(Guid appInstanceId, CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, object>
            {
                { "appInstanceId", appInstanceId }
            };

            // Same single-value query as GetMe, sent to the status path.
            return await _client.Request<Dictionary<string, object>, GetApplicationStatusResponse>(MethodEnum.Get, "api/agent/status", queryParams: queryParams, cancellationToken: cancellationToken);
        }

        public async Task<AgentPingResultDto> PingAgent(Guid appInstanceId, CancellationToken cancellationToken = default)
        {
            // Ping is a GET carrying the same appInstanceId query and no body, and its reply is
            // read as AgentPingResultDto.
            var queryParams = new Dictionary<string, object>
            {
                { "appInstanceId", appInstanceId }
            };

            return await _client.Request<Dictionary<string, object>, AgentPingResultDto>(
                MethodEnum.Get, "api/agent/ping",
                queryParams: queryParams,
                cancellationToken: cancellationToken);
        }

        public async Task<Result<bool>> SendCommand(SendAgentCommandRequest request) =>
            await _client.Request<Dictionary<string, object>, Result<bool>>(
                    MethodEnum.Post, "api/agent/command",
                    body: request);

        #endregion
    }
}

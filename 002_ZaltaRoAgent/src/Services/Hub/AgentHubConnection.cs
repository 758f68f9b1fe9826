using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Services.AgentCommands;
using ZaltaRo.Contracts.AgentCommands;

namespace ZaltaRo.Agent.Services.Hub
{
    /// <summary>
    /// The SignalR connection to the server's agent hub: registers this installation, runs each
    /// command it receives through the dispatcher and sends every progress and final result back.
    /// </summary>
    public sealed class AgentHubConnection : IAgentHubConnection, IAsyncDisposable
    {
        /// <summary>Path of the agent hub below the server's base address.</summary>
        public const string HubPath = "hubs/agent";

        private readonly IApiUrlProvider _apiUrlProvider;
        private readonly ISecureTokenStorage _tokenStorage;
        private readonly IAgentCommandDispatcher _dispatcher;
        private readonly ILogger<AgentHubConnection> _logger;
        private HubConnection? _connection;

        public AgentHubConnection(IApiUrlProvider apiUrlProvider, ISecureTokenStorage tokenStorage, IAgentCommandDispatcher dispatcher, ILogger<AgentHubConnection> logger)
        {
            (_apiUrlProvider, _tokenStorage, _dispatcher, _logger) = (apiUrlProvider, tokenStorage, dispatcher, logger);
        }

        public bool IsConnected => _connection?.State == HubConnectionState.Connected;

        public async Task StartAsync(CancellationToken cancellationToken = default)
        {
            if (_connection != null) return;
            var connection = new HubConnectionBuilder()
                .WithUrl(_apiUrlProvider.BaseUrl.TrimEnd('/') + "/" + HubPath, options => options.AccessTokenProvider = () => _tokenStorage.GetAccessTokenAsync())
                .WithAutomaticReconnect()
                .Build();
            connection.On<AgentCommandMessage>(AgentHubMethods.ReceiveCommand, message => _ = HandleCommandAsync(connection, message));
            connection.Reconnected += _ => RegisterAsync(connection, CancellationToken.None);
            _connection = connection;
            try
            {
                await connection.StartAsync(cancellationToken);
                await RegisterAsync(connection, cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "The agent hub could not be reached");
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken = default)
        {
            var connection = _connection;
            _connection = null;
            if (connection == null) return;
            await connection.StopAsync(cancellationToken);
            await connection.DisposeAsync();
        }

        public async ValueTask DisposeAsync() => await StopAsync();

        private async Task RegisterAsync(HubConnection connection, CancellationToken cancellationToken)
        {
            var appInstanceId = await _tokenStorage.GetOrCreateAppInstanceIdAsync(cancellationToken);
            await connection.InvokeAsync(AgentHubMethods.RegisterAgent, appInstanceId, cancellationToken);
        }

        private async Task HandleCommandAsync(HubConnection connection, AgentCommandMessage message)
        {
            try
            {
                var result = await _dispatcher.DispatchAsync(message, progress => connection.InvokeAsync(AgentHubMethods.CommandResult, progress));
                await connection.InvokeAsync(AgentHubMethods.CommandResult, result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Sending the result of {CommandName} ({CommandId}) failed", message.CommandName, message.CommandId);
            }
        }
    }
}

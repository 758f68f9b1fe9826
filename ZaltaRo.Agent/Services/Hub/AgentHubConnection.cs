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

        /// <summary>Wait between two tries to start the connection.</summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

        private readonly IApiUrlProvider _apiUrlProvider;
        private readonly ISecureTokenStorage _tokenStorage;
        private readonly AgentHttpClientFactory _httpClientFactory;
        private readonly IAgentCommandDispatcher _dispatcher;
        private readonly ILogger<AgentHubConnection> _logger;
        private HubConnection? _connection;
        private CancellationTokenSource? _stopping;

        public AgentHubConnection(IApiUrlProvider apiUrlProvider, ISecureTokenStorage tokenStorage, AgentHttpClientFactory httpClientFactory, IAgentCommandDispatcher dispatcher, ILogger<AgentHubConnection> logger)
        {
            _apiUrlProvider = apiUrlProvider;
            _tokenStorage = tokenStorage;
            _httpClientFactory = httpClientFactory;
            _dispatcher = dispatcher;
            _logger = logger;
        }

        public bool IsConnected => _connection?.State == HubConnectionState.Connected;

        /// <summary>Returns at once; the connection is made in the background.</summary>
        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            if (_connection != null) return Task.CompletedTask;
            var connection = new HubConnectionBuilder()
                .WithUrl(_apiUrlProvider.BaseUrl.TrimEnd('/') + "/" + HubPath, options => options.AccessTokenProvider = () => _httpClientFactory.GetValidAccessTokenAsync())
                .WithAutomaticReconnect()
                .Build();
            connection.On<AgentCommandMessage>(AgentHubMethods.ReceiveCommand, message => _ = HandleCommandAsync(connection, message));
            connection.Reconnected += _ => RegisterAsync(connection, CancellationToken.None);
            _connection = connection;
            _stopping = new CancellationTokenSource();
            _ = KeepConnectedAsync(connection, _stopping.Token);
            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken = default)
        {
            var connection = _connection;
            _connection = null;
            if (connection == null) return;
            _stopping!.Cancel();
            await connection.StopAsync(cancellationToken);
            await connection.DisposeAsync();
        }

        /// <summary>
        /// Starts the connection and registers; while it is down (a start failed, or automatic
        /// reconnection gave up and closed it) it starts again every few seconds, until StopAsync.
        /// </summary>
        private async Task KeepConnectedAsync(HubConnection connection, CancellationToken stopping)
        {
            while (true)
            {
                try
                {
                    if (connection.State == HubConnectionState.Disconnected)
                    {
                        await connection.StartAsync(stopping);
                        await RegisterAsync(connection, stopping);
                    }
                }
                catch (Exception ex)
                {
                    if (stopping.IsCancellationRequested) return;
                    _logger.LogWarning(ex, "The agent hub could not be reached; trying again");
                    // Unregistered, the connection gets no commands: it starts over on the next try.
                    _ = connection.StopAsync();
                }
                try
                {
                    await Task.Delay(RetryDelay, stopping);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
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

/*
 * Declares starting and stopping a hub connection asynchronously and reporting whether it is
 * connected.
 */
namespace ZaltaRo.Agent.Services.Hub
{
    public interface IAgentHubConnection
    {
        Task StartAsync(CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);

        bool IsConnected { get; }
    }
}

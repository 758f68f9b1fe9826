/*
 * Shows the server's text to the user through the notification service and reports it as shown.
 */
using ZaltaRo.Agent.Services.Notification;
using ZaltaRo.Contracts.AgentCommands;
using ZaltaRo.Contracts.AgentCommands.Commands.ShowMessage;

namespace ZaltaRo.Agent.Services.AgentCommands.Handlers
{
    /// <summary>Shows the text the server sent (under its title, when it has one).</summary>
    public sealed class ShowMessageCommandHandler : AgentCommandHandler<ShowMessageRequest>
    {
        private readonly INotificationService _notifications;

        public ShowMessageCommandHandler(INotificationService notifications) => _notifications = notifications;

        public override string CommandName => AgentCommandNames.ShowMessage;

        protected override Task<AgentCommandResult> ExecuteAsync(ShowMessageRequest request, Func<AgentCommandResult, Task>? progressCallback, CancellationToken cancellationToken)
        {
            // A null, empty or whitespace title is dropped. Otherwise the title and message are
            // joined by an empty line: title "Note" and message "Done" give "Note", a blank line,
            // then "Done".
            _notifications.ShowInfo(string.IsNullOrWhiteSpace(request.Title) ? request.Message : $"{request.Title}{Environment.NewLine}{Environment.NewLine}{request.Message}");
            // Shown is true whenever this line is reached; if ShowInfo throws, the exception
            // leaves the method and the dispatcher reports a failure instead.
            return Task.FromResult(Completed(new ShowMessageResponse { Shown = true }));
        }
    }
}

/*
 * Pairs a command name with its request and response types; only this assembly can construct one.
 */
namespace ZaltaRo.Contracts.AgentCommands
{
    public sealed class AgentCommand<TRequest, TResponse>
    {
        internal AgentCommand(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

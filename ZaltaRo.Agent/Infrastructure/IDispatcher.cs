/*
 * Declares one method that hands an Action to a dispatcher to run.
 */
namespace ZaltaRo.Agent.Infrastructure
{
    public interface IDispatcher
    {
        void Invoke(Action action);
    }
}

using System.Windows.Threading;

namespace ZaltaRo.Agent.Infrastructure
{
    /// <summary>Runs actions on the thread of a WPF dispatcher, directly when already on it.</summary>
    public sealed class WpfDispatcher : IDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public WpfDispatcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

        public void Invoke(Action action)
        {
            if (_dispatcher.CheckAccess()) action();
            else _dispatcher.Invoke(action);
        }
    }
}

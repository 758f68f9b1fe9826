namespace ZaltaRo.Agent.Services.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// Returns a bool outcome, as do the logout and register calls.
        /// </summary>
        Task<bool> ShowLoginAsync();

        void ShowMainWindow();

        Task<bool> LogoutAndShowLoginAsync();

        /// <summary>
        /// The owner is an optional untyped object.
        /// </summary>
        bool ShowRegister(object? owner = null);
    }
}

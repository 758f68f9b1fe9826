/*
 * Marks a page view model that has a parameterless, synchronous Load method.
 */
namespace ZaltaRo.Agent.ViewModels
{
    public interface ILoadablePage
    {
        void Load();
    }
}

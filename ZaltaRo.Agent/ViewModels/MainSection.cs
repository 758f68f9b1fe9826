/*
 * Enumerates the five main sections: catalog, print, Bluetooth, debug and profile.
 */
namespace ZaltaRo.Agent.ViewModels
{
    public enum MainSection
    {
        Catalog,
        Print,
        Bluetooth,
        Debug,
        Profile
    }
}

using ZaltaRo.Agent.Services.Plotter;
using ZaltaRo.Contracts.Dtos;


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

/*
 * Code-behind for the plotter debug page, which only loads its XAML.
 */
using System.Windows.Controls;

namespace ZaltaRo.Agent.Views
{
    public partial class PlotterDebugPageView : UserControl
    {
        public PlotterDebugPageView()
        {
            InitializeComponent();
        }
    }
}

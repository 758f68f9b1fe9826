/*
 * Code-behind for the print page, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ZaltaRo.Agent.Views
{
    public partial class PrintPageView : UserControl
    {
        public PrintPageView()
        {
            InitializeComponent();
        }
    }
}

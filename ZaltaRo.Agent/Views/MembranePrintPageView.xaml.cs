/*
 * Code-behind for the membrane print page, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ZaltaRo.Agent.Views
{
    public partial class MembranePrintPageView : UserControl
    {
        public MembranePrintPageView()
        {
            InitializeComponent();
        }
    }
}

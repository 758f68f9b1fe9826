/*
 * Code-behind for the catalog page, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ZaltaRo.Agent.Views
{
    public partial class CatalogPageView : UserControl
    {
        public CatalogPageView()
        {
            InitializeComponent();
        }
    }
}

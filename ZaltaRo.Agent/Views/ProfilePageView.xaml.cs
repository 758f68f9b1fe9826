/*
 * Code-behind for the profile page, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ZaltaRo.Agent.Views
{
    public partial class ProfilePageView : UserControl
    {
        public ProfilePageView()
        {
            InitializeComponent();
        }
    }
}

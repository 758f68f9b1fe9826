/*
 * Code-behind for the Bluetooth page, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ZaltaRo.Agent.Views
{
    public partial class BluetoothPageView : UserControl
    {
        public BluetoothPageView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Modal dialog for an unreachable server. Each Retry click awaits the supplied check. If the
 * server answered, the dialog closes with DialogResult true; otherwise it stays open. Quit closes
 * it with false, and HasValidBearer records whether the check reported ok.
 */
using System.Windows;
using System.Windows.Media;

namespace ZaltaRo.Agent
{
    public partial class ServerUnavailableWindow : Window
    {
        private readonly Func<Task<(bool ok, bool reachable)>> _checkAsync;

        /// <summary>
        /// The check returns ok and reachable; a result with either set (the server answered) closes
        /// the dialog, otherwise it stays open for another retry.
        /// </summary>
        public ServerUnavailableWindow(Func<Task<(bool ok, bool reachable)>> checkAsync)
        {
            InitializeComponent();
            _checkAsync = checkAsync;
        }

        public bool HasValidBearer { get; private set; }

        private async void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabling Retry prevents overlapping checks while one is awaited, and the finally
            // block re-enables it.
            RetryButton.IsEnabled = false;
            StatusTextBlock.Visibility = Visibility.Visible;
            StatusTextBlock.Text = ph.tm.CE();
            StatusTextBlock.Foreground = Brushes.Gray;

            try
            {
                var result = await _checkAsync();
                var ok = result.ok;
                if (ok || result.reachable)
                {
                    // A reachable but not-ok result still closes with true and leaves
                    // HasValidBearer false, so callers must read both values.
                    HasValidBearer = ok;
                    DialogResult = true;
                    Close();
                    return;
                }

                StatusTextBlock.Text = ph.tm.Ce();
                StatusTextBlock.Foreground = Brushes.DarkOrange;
            }
            catch (Exception)
            {
                // A check that throws is shown the same way as an unreachable server.
                StatusTextBlock.Text = ph.tm.Ce();
                StatusTextBlock.Foreground = Brushes.DarkOrange;
            }
            finally
            {
                RetryButton.IsEnabled = true;
            }
        }

        private void QuitButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

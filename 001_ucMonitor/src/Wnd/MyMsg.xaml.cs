/*
 * Shows a small message window whose text is taken from the window's resources by index and closes
 * on its button.
 */
using System.Windows;

namespace ucMonitor.Wnd
{
    /// <summary>
    /// MyMsg.xaml 的互動邏輯
    /// </summary>
    public partial class MyMsg : Window
    {
        /// <summary>
        /// Index 1 picks strMsg1 and index 2 picks strMsg2; any other value leaves the text empty.
        /// </summary>
        public MyMsg(int index)
        {
            InitializeComponent();
            string showmsg = string.Empty;
            if (index == 1)
            {
                showmsg = Resources["strMsg1"] as string;
            }
            else if (index == 2)
            {
                showmsg = Resources["strMsg2"] as string;
            }

            ShowMsg.Text = showmsg;
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

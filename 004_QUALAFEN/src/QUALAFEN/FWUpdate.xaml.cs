/*
 * Code-behind for a WPF window whose constructor only builds the content declared in its XAML
 * through InitializeComponent.
 */
using System.Windows;
using QUALAFEN.Helper;
using System.Windows.Threading;
using System.Windows.Controls;

namespace QUALAFEN
{
    /// <summary>
    /// FwUpdate.xaml 的互動邏輯
    /// </summary>
    public partial class FwUpdate : Window
    {
        public FwUpdate()
        {
            InitializeComponent();
        }
    }
}

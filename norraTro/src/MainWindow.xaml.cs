/*
 * The main window's code-behind: its constructor only loads the window's XAML.
 */
using System.Windows;

namespace norraTro
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}

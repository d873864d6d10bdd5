/*
 * Constructs a WPF window by loading the layout its XAML markup declares.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}

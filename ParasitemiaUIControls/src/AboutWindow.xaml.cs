/*
 * Builds a WPF window whose content comes entirely from its XAML markup.
 */
using System.Windows;

namespace ParasitemiaUIControls
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}

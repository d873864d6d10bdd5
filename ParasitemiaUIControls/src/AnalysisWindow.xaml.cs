/*
 * Creates a WPF window, loading its layout from XAML with no added logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class AnalysisWindow : Window
    {
        public AnalysisWindow()
        {
            InitializeComponent();
        }
    }
}

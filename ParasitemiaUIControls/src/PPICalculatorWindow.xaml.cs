/*
 * Builds a WPF window whose constructor just loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class PPICalculatorWindow : Window
    {
        public PPICalculatorWindow()
        {
            InitializeComponent();
        }
    }
}

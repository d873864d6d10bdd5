/*
 * Creates a WPF user control whose constructor adds nothing beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class NumericUpDown : UserControl
    {
        public NumericUpDown()
        {
            InitializeComponent();
        }
    }
}

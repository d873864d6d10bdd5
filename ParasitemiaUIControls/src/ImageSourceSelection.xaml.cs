/*
 * Builds a WPF user control whose constructor only loads the XAML-declared content.
 */
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class ImageSourceSelection : UserControl
    {
        public ImageSourceSelection()
        {
            InitializeComponent();
        }
    }
}

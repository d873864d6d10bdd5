/*
 * Creates a WPF user control whose whole layout is defined in its XAML.
 */
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class ImageSourcePreview : UserControl
    {
        public ImageSourcePreview()
        {
            InitializeComponent();
        }
    }
}

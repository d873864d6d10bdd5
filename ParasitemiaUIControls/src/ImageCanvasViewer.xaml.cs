using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class ImageCanvasViewer : UserControl
    {
        /// <summary>
        /// The current image at its own size; the owner sets its source and scale.
        /// </summary>
        public ImageCanvasViewer()
        {
            InitializeComponent();
        }
    }
}

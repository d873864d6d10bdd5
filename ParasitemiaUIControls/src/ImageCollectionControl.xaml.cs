using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    public partial class ImageCollectionControl : UserControl
    {
        /// <summary>
        /// The list of the collection's thumbnails; the owner fills it and handles its selection.
        /// </summary>
        public ImageCollectionControl()
        {
            InitializeComponent();
        }
    }
}

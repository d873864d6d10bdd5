using System.Windows.Controls;
using System.Windows.Media;

namespace ParasitemiaUIControls
{
    public partial class RBCFrame : UserControl
    {
        /// <summary>
        /// A frame drawn over one red blood cell; the owner sets its size, place, border and labels.
        /// </summary>
        public RBCFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The frame's background.
        /// </summary>
        public Brush Fill
        {
            get { return Background; }
            set { Background = value; }
        }
    }
}

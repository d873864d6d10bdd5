using System.Collections.Generic;
using System.Windows.Media;

namespace ParasitemiaUI
{
    /// <summary>
    /// An image of the collection with its views and the red blood cells found in it.
    /// </summary>
    public class SourceImage
    {
        public string name;
        public ImageSource imageSource;
        public ImageSource segmentSource;
        public ImageSource markerSource;
        public ImageSource watershedSource;
        public ImageSource thresholdSource;
        public ImageSource overlaySource;
        public double averageRBCSize;
        public List<Types.RBC> rbcs = new List<Types.RBC>();
    }
}

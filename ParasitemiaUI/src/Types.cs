using System.Windows;

namespace ParasitemiaUI
{
    public static class Types
    {
        /// <summary>
        /// A red blood cell found in a source image: its number and its centre in the image's
        /// pixels.
        /// </summary>
        public class RBC
        {
            public int num;
            public Point center;
            public bool IsInfected;
        }

        public class PredefinedPPI
        {
        }

        public class SensorSize
        {
        }
    }
}

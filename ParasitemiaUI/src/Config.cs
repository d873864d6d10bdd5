namespace ParasitemiaCore.Config
{
    /// <summary>
    /// The program's configuration.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// The width and height of a thumbnail in the image list.
        /// </summary>
        public int thumbSize = 120;
    }
}

using System.Windows;
using System.Windows.Controls;

namespace ParasitemiaUIControls
{
    /// <summary>
    /// A ListBox whose item containers all take the size of ItemWidth and ItemHeight, set before
    /// the items are added.
    /// </summary>
    public class ImageListBox : ListBox
    {
        public double ItemWidth { get; set; }

        public double ItemHeight { get; set; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = (FrameworkElement)element;
            container.Width = ItemWidth;
            container.Height = ItemHeight;
        }
    }
}

/*
 * Draws a red rectangle, 2 pixels thick, for each Rect that Regions yields, placed at that Rect's
 * X and Y.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ParasitemiaUIControls
{
    /// <summary>
    /// Draws an outline around each region that the owner's source gives, in image coordinates.
    /// </summary>
    public class RBCOverlayCanvas : Canvas
    {
        public Func<IEnumerable<Rect>> Regions { get; set; }

        public void drawRBCOverlays()
        {
            // Old outlines are cleared first, so a null Regions leaves an empty canvas, not a
            // stale one.
            Children.Clear();
            if (Regions == null)
                return;
            // Regions is called again on every redraw.
            foreach (var region in Regions())
            {
                var outline = new Rectangle { Width = region.Width, Height = region.Height, Stroke = Brushes.Red, StrokeThickness = 2 };
                SetLeft(outline, region.X);
                SetTop(outline, region.Y);
                Children.Add(outline);
            }
        }
    }
}

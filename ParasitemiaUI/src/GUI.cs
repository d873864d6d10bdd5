/*
 * Loads a user-chosen set of image files into a shared state, lists them as numbered thumbnails
 * and shows the selected one in a view picked from a combobox, with a frame for each of its RBC
 * entries. Main builds the window and shares one mutable scale and one healthy-cell display flag
 * among all handlers through reference cells, then wires the list, combobox, zoom buttons, menu
 * items and scroll viewer to the refresh methods. A selection change rebuilds the frames through
 * refreshImageView, which then has refreshFrames size, colour and place them before it updates the
 * page label and information bar. The overlay view instead draws rectangles supplied by a callback
 * that reads the same selection and flag.
 */
using ParasitemiaCore;
using ParasitemiaUIControls;
using ParasitemiaUI.Validation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.FSharp.Core;
using Microsoft.Win32;

namespace ParasitemiaUI
{
    public static partial class GUI
    {
        /// <summary>
        /// Walks the RBCFrame children of the image canvas and, from the cell kept in each frame's
        /// Tag, either lays the frame out or hides it. A frame is shown only when the view is not
        /// "RBC Overlay", the cell's source image is found in the state, and the cell is infected
        /// or healthy cells are on display. Infected cells get a small green marker, and healthy
        /// cells get a lime-bordered frame of the full average size.
        /// </summary>
        public static void refreshFrames(MainWindow win, State.Model state, TextChangedEventHandler txtImageName_TextChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy) {
            foreach (var frame in win.canvasCurrentImage.Children.OfType<RBCFrame>()) {
                // Find returns null when no source image holds the cell, and that case hides the
                // frame below.
                SourceImage srcImg = state.sourceImages.Find(Functional.funcFindSrcImgByRBC((Types.RBC) frame.Tag));

                // Comparing against the index of the "RBC Overlay" item hides every frame in the
                // overlay view, where the overlay canvas draws the cells instead.
                if (win.cmbImageView.SelectedIndex != win.cmbImageView.Items.IndexOf("RBC Overlay") &&
                    srcImg != null &&
                    (displayHealthy.Value == true || ((Types.RBC) frame.Tag).IsInfected)) {
                    // The size and name texts are written again for each shown frame, always from
                    // that frame's own image.
                    setToolkitRBCSettings(win, srcImg, currentScale);
                    setToolkitRBCInfo(win, state, txtImageName_TextChanged, currentScale, displayHealthy, srcImg, (Types.RBC) frame.Tag, false);

                    frame.Visibility = Visibility.Visible;
                    // Hidden keeps the label's layout space, so toggling IDs does not move the
                    // frame's content.
                    frame.lblId.Visibility = win.menuDisplayRBCIDs.IsChecked == true ? Visibility.Visible : Visibility.Hidden;

                    if (((Types.RBC) frame.Tag).IsInfected) {
                        frame.lblMarker.Visibility = Visibility.Visible;
                        frame.Fill = Brushes.Green;
                        // The marker is one eighth of the average cell size at the current scale;
                        // for example, at scale 2 with an average size of 40 it is 2 × 40 / 8 = 10
                        // wide.
                        frame.Width = (float) (currentScale.Value * (srcImg.averageRBCSize / 8));
                        frame.Height = (float) (currentScale.Value * (srcImg.averageRBCSize / 8));

                        // Markers sit at z-index 1, beneath the healthy frames at 2, so where they
                        // overlap the healthy outline is drawn on top.
                        Canvas.SetZIndex(frame, 1);
                    } else {
                        frame.BorderThickness = new Thickness(2, 2, 2, 2);
                        frame.BorderBrush = Brushes.Lime;

                        frame.Width = (float) (currentScale.Value * srcImg.averageRBCSize);
                        frame.Height = (float) (currentScale.Value * srcImg.averageRBCSize);

                        Canvas.SetZIndex(frame, 2);
                    }

                    // Each frame is centred on its cell at the current scale.
                    Canvas.SetLeft(frame, currentScale.Value * ((Types.RBC) frame.Tag).center.X - frame.Width / 2);
                    // For example, with scale 2, centre Y 100 and height 80, the top edge lands at
                    // 2 × 100 − 80 / 2 = 160.
                    Canvas.SetTop(frame, currentScale.Value * ((Types.RBC) frame.Tag).center.Y - frame.Height / 2);
                } else {
                    // A hidden frame keeps its old size and place until a later refresh shows it
                    // again.
                    frame.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Shows a range label built from the state's page offset and the list selection; for
        /// example, offset 0 with the third image selected reads "0-3", and an empty collection
        /// reads " 0".
        /// </summary>
        public static void refreshPageCount(MainWindow win, State.Model state) {
            int currentSourcePage = state.currentSourcePage;
            // SelectedIndex is zero-based, hence the +1; with no selection (−1) the second number
            // equals the offset.
            int sourcePage = currentSourcePage + (win.imgCollectionCtrl.lstImages.SelectedIndex + 1);
            int imgCount = state.sourceImages.Count;

            if (imgCount > 0) {
                win.lblCurrentPage.Content = $"{currentSourcePage}-{sourcePage}";
            } else {
                win.lblCurrentPage.Content = $" 0";
            }
        }

        public static void refreshImageView(MainWindow win, State.Model state, TextChangedEventHandler txtImageName_TextChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy) {
            int selIndex = win.imgCollectionCtrl.lstImages.SelectedIndex;

            // This guards against no selection (−1) and against an index beyond the current image
            // list.
            if (selIndex > -1 && selIndex < state.sourceImages.Count) {
                SourceImage srcImg = state.sourceImages[selIndex];

                // Matching is on the combobox's selected item, since its text still names the
                // previous view while SelectionChanged runs, so these strings must stay identical
                // to the items. "RBC Overlay" shows the overlay image, as the list's own overlay
                // path does; any unlisted view clears the image source here.
                switch (win.cmbImageView.SelectedItem as string) {
                    case "Preview":
                        win.imgCanvasViewer.imgCurrentImage.Source = srcImg.imageSource;
                        break;
                    case "Segmented":
                        win.imgCanvasViewer.imgCurrentImage.Source = srcImg.segmentSource;
                        break;
                    case "Marker":
                        win.imgCanvasViewer.imgCurrentImage.Source = srcImg.markerSource;
                        break;
                    case "Watershed":
                        win.imgCanvasViewer.imgCurrentImage.Source = srcImg.watershedSource;
                        break;
                    case "Threshold":
                        win.imgCanvasViewer.imgCurrentImage.Source = srcImg.thresholdSource;
                        break;
                    case "RBC Overlay":
                        win.imgCanvasViewer.imgCurrentImage.Source = srcImg.overlaySource;
                        break;
                    default:
                        win.imgCanvasViewer.imgCurrentImage.Source = null;
                        break;
                }
                
                // The ID menu item is unchecked on every rebuild, so new frames start with their
                // IDs hidden, since refreshFrames reads this item.
                win.menuDisplayRBCIDs.IsChecked = false;

                // The frames are rebuilt for the selected image, one for each of its cells.
                win.canvasCurrentImage.Children.Clear();
                // Each frame keeps its cell in Tag, which refreshFrames reads back for visibility,
                // size and position.
                foreach (var rbc in srcImg.rbcs) {
                    var frame = new RBCFrame { Tag = rbc };
                    frame.lblId.Content = rbc.num;
                    win.canvasCurrentImage.Children.Add(frame);
                }

                // The view source must already be chosen here, because refreshFrames hides every
                // frame in the overlay view.
                refreshFrames(win, state, txtImageName_TextChanged, currentScale, displayHealthy);
                refreshPageCount(win, state);
                // The information bar names the image even when it has no cells to frame.
                setToolkitRBCSettings(win, srcImg, currentScale);
                setToolkitRBCInfo(win, state, txtImageName_TextChanged, currentScale, displayHealthy, srcImg, null, false);

                // The overlay is drawn from the Regions callback, which reads the same selection
                // and the healthy-cell flag.
                if (win.cmbImageView.SelectedItem as string == "RBC Overlay") {
                    win.rbcOverlayCanvas.drawRBCOverlays();
                }
            }
        }

        /// <summary>
        /// Hooks the image list's selection, the open-collection button and the ID menu item. In
        /// the overlay view, a selection change takes a shorter path: it clears the frames, shows
        /// the overlay image and redraws the overlays, and it does not rebuild frames. Any other
        /// view gets the full refreshImageView.
        /// </summary>
        public static void bindGUI(MainWindow win, State.Model state, TextChangedEventHandler txtImageName_TextChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy) {
            win.imgCollectionCtrl.lstImages.SelectionChanged += (obj, args) => {
                // This runs on a list change, while the combobox is not changing, so its Text
                // names the view in use.
                if (win.cmbImageView.Text == "RBC Overlay") {
                    int selIndex = win.imgCollectionCtrl.lstImages.SelectedIndex;
                    if (selIndex < 0 || selIndex >= state.sourceImages.Count) {
                        return;
                    }

                    // The flag is synced with the highlight menu item before drawing, because the
                    // overlay's Regions callback filters healthy cells by it.
                    displayHealthy.Value = win.menuHightlightRBC.IsChecked;

                    win.canvasCurrentImage.Children.Clear();
                    win.imgCanvasViewer.imgCurrentImage.Source = state.sourceImages[selIndex].overlaySource;
                    win.rbcOverlayCanvas.drawRBCOverlays();
                    refreshPageCount(win, state);
                    setToolkitRBCSettings(win, state.sourceImages[selIndex], currentScale);
                    setToolkitRBCInfo(win, state, txtImageName_TextChanged, currentScale, displayHealthy, state.sourceImages[selIndex], null, false);
                } else {
                    refreshImageView(win, state, txtImageName_TextChanged, currentScale, displayHealthy);
                }
            };

            /**
             * We need to rebind image combobox change event for new collection.
             * We're going to reset displayHealthy back to true.
             */
            win.btnOpenCollection.Click += (obj, args) => {
                displayHealthy.Value = true;
            };

            // Toggling IDs only lays out the existing frames again; it does not rebuild them.
            win.menuDisplayRBCIDs.Click += (obj, args) => refreshFrames(win, state, txtImageName_TextChanged, currentScale, displayHealthy);
        }

        /// <summary>
        /// Routes combobox changes to refreshSelectedImageView in two ways: through an
        /// ActionCommand placed in its DataContext, which can run only while images are loaded, and
        /// through a direct SelectionChanged handler, which does not consult that check. With an
        /// empty list, refreshImageView's index guard then leaves the image untouched, though the
        /// background and overlay canvas are still reset.
        /// </summary>
        public static void bindCmbImageView(MainWindow win, State.Model state, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy, Brush canvasCurrentImageColor, TextChangedEventHandler txtImageName_TextChanged) {
            FSharpFunc<object, Unit> selectionChanged = FuncConvert.FromAction<object>(obj => refreshSelectedImageView(win, state, canvasCurrentImageColor, txtImageName_TextChanged, currentScale, displayHealthy));
            FSharpFunc<object, bool> canExecute = FuncConvert.FromFunc<object, bool>(obj => state.sourceImages.Count() > 0);

            win.cmbImageView.DataContext = new ActionCommand(selectionChanged, canExecute);
            win.cmbImageView.SelectionChanged += delegate (Object sender, SelectionChangedEventArgs args) {
                // The event args are passed as the command parameter, and the action ignores them.
                selectionChanged.Invoke(args);
            };
        }

        /// <summary>
        /// Thumbnails are square, with both sides set to the same size.
        /// </summary>
        public static void setUIWindowThumbSize(MainWindow win, int size) {
            win.imgCollectionCtrl.lstImages.ItemWidth = size;
            win.imgCollectionCtrl.lstImages.ItemHeight = size;
        }

        // Each zoom step multiplies or divides the scale by this factor.
        private const double zoomFactor = 1.25;

        // The image and its overlay are scaled together; the frames are placed at the scale by
        // refreshFrames.
        private static void applyScale(MainWindow win, FSharpRef<double> currentScale) {
            var transform = new ScaleTransform(currentScale.Value, currentScale.Value);
            // Both elements share one transform instance, so they always scale alike. As a
            // LayoutTransform it changes their layout size, so the scroll viewer's extent grows
            // with zoom; scrollCurrentUIImage relies on that extent.
            win.imgCanvasViewer.LayoutTransform = transform;
            win.rbcOverlayCanvas.LayoutTransform = transform;
        }

        /// <summary>
        /// Asks for image files and, unless cancelled, replaces the collection with them. It names
        /// each source image after its file without extension, numbers the thumbnails from 1,
        /// resets the scale to 1 and selects the first image before refreshing the view.
        /// </summary>
        public static void refreshUIBinding(ParasitemiaCore.Config.Config config, MainWindow win, State.Model state, Brush canvasCurrentImageColor, TextChangedEventHandler txtImageName_TextChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy) {
            var dialog = new OpenFileDialog {
                Title = "Open a collection of images",
                Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.tif;*.tiff|All files|*.*",
                Multiselect = true
            };
            // A cancelled dialog leaves the open collection as it is.
            if (dialog.ShowDialog(win) != true) {
                return;
            }

            // The list is refilled in place, since the bindings hold this very list.
            state.sourceImages.Clear();
            // The order of FileNames sets the order of the images and their numbering.
            foreach (var file in dialog.FileNames) {
                state.sourceImages.Add(new SourceImage {
                    name = System.IO.Path.GetFileNameWithoutExtension(file),
                    imageSource = new BitmapImage(new Uri(file))
                });
            }

            setUIWindowThumbSize(win, config.thumbSize);
            // The thumbnail items are rebuilt so that index i in the list matches index i in
            // sourceImages, which every selection handler depends on.
            win.imgCollectionCtrl.lstImages.Items.Clear();
            for (int i = 0; i < state.sourceImages.Count; i++) {
                var preview = new ImageSourcePreview();
                preview.imagePreview.Source = state.sourceImages[i].imageSource;
                preview.txtImageNumber.Text = (i + 1).ToString();
                win.imgCollectionCtrl.lstImages.Items.Add(preview);
            }

            // The scale is reset before selecting, so the first image's frames are laid out at 1.
            currentScale.Value = 1.0;
            applyScale(win, currentScale);
            win.imgCollectionCtrl.lstImages.SelectedIndex = 0;
            // This call also resets the background and the overlay canvas, which the list's
            // selection handler does not.
            refreshSelectedImageView(win, state, canvasCurrentImageColor, txtImageName_TextChanged, currentScale, displayHealthy);
        }

        /// <summary>
        /// Restores the canvas background saved at start-up and clears the overlay canvas's
        /// children before refreshing, so nothing from the previous view or image stays on it.
        /// </summary>
        public static void refreshSelectedImageView(MainWindow win, State.Model state, Brush canvasCurrentImageColor, TextChangedEventHandler txtImageName_TextChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy) {
            win.canvasCurrentImage.Background = canvasCurrentImageColor;
            win.rbcOverlayCanvas.Children.Clear();

            refreshImageView(win, state, txtImageName_TextChanged, currentScale, displayHealthy);
        }

        /// <summary>
        /// Registers the scroll handler, applies the current scale and installs the callback that
        /// the overlay canvas reads for its rectangles.
        /// </summary>
        public static void setCurrentImageCanvasSize(MainWindow win, State.Model state, Canvas canvasCurrentImage, ScrollChangedEventHandler scrollChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy) {
            win.scrollViewCurrentImage.ScrollChanged += scrollChanged;
            applyScale(win, currentScale);

            // The overlay outlines the selected image's cells, the healthy ones only while they are
            // highlighted, each as a square of the average cell size around its centre.
            win.rbcOverlayCanvas.Regions = () => {
                // The callback reads the selection each time it is called, so it follows the list
                // without being rebound, and it yields nothing when there is no valid selection.
                int selIndex = win.imgCollectionCtrl.lstImages.SelectedIndex;
                if (selIndex < 0 || selIndex >= state.sourceImages.Count) {
                    return Enumerable.Empty<Rect>();
                }
                SourceImage srcImg = state.sourceImages[selIndex];
                double size = srcImg.averageRBCSize;
                // Rectangles are in image pixels, because the overlay canvas itself carries the
                // scale transform; for example, centre (100, 60) with size 40 gives Rect(80, 40,
                // 40, 40).
                return srcImg.rbcs
                    .Where(rbc => rbc.IsInfected || displayHealthy.Value)
                    .Select(rbc => new Rect(rbc.center.X - size / 2, rbc.center.Y - size / 2, size, size));
            };
        }

        /// <summary>
        /// OemPlus multiplies the scale and OemMinus divides it, while any other key leaves the
        /// scale as it is. The scale is then applied again and the frames are laid out afresh.
        /// </summary>
        public static void handleZoom(MainWindow win, State.Model state, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy, Key key, string refresh) {
            if (key == Key.OemPlus) {
                // For example, two zoom-ins from 1 give 1.25, then 1.5625; no bound limits the
                // scale in either direction.
                currentScale.Value *= zoomFactor;
            } else if (key == Key.OemMinus) {
                currentScale.Value /= zoomFactor;
            }
            applyScale(win, currentScale);

            // Both callers name refreshFrames; they have no name handler to pass.
            refreshFrames(win, state, null, currentScale, displayHealthy);
        }

        /// <summary>
        /// Moves and sizes the selected thumbnail's viewport box to show which part of the image is
        /// in view. It returns early when no thumbnail is selected or before the scroll viewer has
        /// a content size, which also keeps the ratios below from dividing by zero.
        /// </summary>
        public static void scrollCurrentUIImage(MainWindow win, State.Model state, FSharpRef<double> currentScale) {
            var preview = win.imgCollectionCtrl.lstImages.SelectedItem as ImageSourcePreview;
            var scroll = win.scrollViewCurrentImage;
            if (preview == null || scroll.ExtentWidth == 0 || scroll.ExtentHeight == 0) {
                return;
            }

            // The thumbnail shows the whole image: the part in view maps onto it by the ratio of
            // their sizes, from where the thumbnail's picture starts.
            double ratioX = preview.imagePreview.ActualWidth / scroll.ExtentWidth;
            double ratioY = preview.imagePreview.ActualHeight / scroll.ExtentHeight;
            // The margin is relative to the viewport's parent, so the thumbnail picture's corner
            // is translated into that parent's coordinates.
            Point origin = preview.imagePreview.TranslatePoint(new Point(0, 0), (UIElement) preview.viewport.Parent);
            // For example, a thumbnail 100 wide over an extent of 1000 gives a ratio of 0.1, so a
            // horizontal offset of 300 puts the box's left edge 30 past the origin.
            preview.viewport.Margin = new Thickness(origin.X + scroll.HorizontalOffset * ratioX, origin.Y + scroll.VerticalOffset * ratioY, 0, 0);
            // Min caps the box at the thumbnail's size when the view is wider than the image; for
            // example, a viewport 400 wide over that extent gives a box 40 wide.
            preview.viewport.Width = Math.Min(scroll.ViewportWidth, scroll.ExtentWidth) * ratioX;
            preview.viewport.Height = Math.Min(scroll.ViewportHeight, scroll.ExtentHeight) * ratioY;
        }

        public static void setToolkitRBCSettings(MainWindow win, SourceImage srcImg, FSharpRef<double> currentScale) {
            // The size is shown in on-screen pixels, so it grows with zoom, and "0.#" keeps at
            // most one decimal: 40 × 1.25 shows "50", and 30 × 1.5625 shows "46.9".
            win.txtImageInformation1.Text = $"RBC size: {srcImg.averageRBCSize * currentScale.Value:0.#} px";
        }

        /// <summary>
        /// Writes the image name and the infected count for the whole image; for example, 3
        /// infected of 120 cells reads "Infected RBCs: 3 / 120".
        /// </summary>
        public static void setToolkitRBCInfo(MainWindow win, State.Model state, TextChangedEventHandler txtImageName_TextChanged, FSharpRef<double> currentScale, FSharpRef<bool> displayHealthy, SourceImage srcImg, Types.RBC rbc, bool flag) {
            // The name is written with the rename handler detached, so that writing it renames
            // nothing. A refresh that has no handler to detach (a zoom) leaves the name as it is.
            if (txtImageName_TextChanged != null) {
                win.txtImageName.TextChanged -= txtImageName_TextChanged;
                win.txtImageName.Text = srcImg.name;
                win.txtImageName.TextChanged += txtImageName_TextChanged;
            }

            win.txtImageInformation2.Text = $"Infected RBCs: {srcImg.rbcs.Count(r => r.IsInfected)} / {srcImg.rbcs.Count}";
        }

        /// <summary>
        /// WPF requires its UI to run on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] argv) {
            //Define inital configuration for the app
            var defaultConfig = new ParasitemiaCore.Config.Config();

            Application app = new Application();
            MainWindow win = new MainWindow();

            // All handlers read and change this one model, above all its sourceImages list.
            State.Model state = State.InitState;

            // Methods receive these cells rather than plain values, so a scale or flag written in
            // one handler is seen by all the others.
            FSharpRef<double> currentScale = new FSharpRef<double>(1.0);
            FSharpRef<bool> displayHealthy = new FSharpRef<bool>(true);

            //Set base color for UI components
            Brush defaultElementColor = new SolidColorBrush(Color.FromArgb(255, 161, 133, 120));
            // The canvas background from the window definition is saved before recolouring, so
            // that refreshSelectedImageView can restore it.
            var canvasCurrentImageColor = win.canvasCurrentImage.Background;

            win.Background = defaultElementColor;

            win.btnZoomOut.Background = defaultElementColor;

            win.btnZoomIn.Background = defaultElementColor;

            win.gridCtrls.Background = defaultElementColor;

            win.cmbImageView.Background = defaultElementColor;

            win.menuMain.Background = defaultElementColor;

            win.txtImageName.Background = defaultElementColor;

            var label_color = new SolidColorBrush(Color.FromArgb(255, 100, 75, 60));

            win.menuImage.Foreground = label_color;
            win.menuRBC.Foreground = label_color;

            //Register lstImages and viewer control condition, zoom, thumb size defaults
            var validateLstAndViewerConditions = BindingFunctions.getCommandCanExecute(win, state.sourceImages);
            // One rename handler is built and passed everywhere, so setToolkitRBCInfo detaches and
            // reattaches the same delegate that is registered.
            TextChangedEventHandler txtImageName_TextChanged = BindingFunctions.txtImageName_TextChanged(win, state, validateLstAndViewerConditions);

            FSharpFunc<object, Unit> setUIBinding = FuncConvert.FromAction<object>(obj => refreshUIBinding(defaultConfig, win, state, canvasCurrentImageColor, txtImageName_TextChanged, currentScale, displayHealthy));
            FSharpFunc<object, bool> canSetUIBinding = FuncConvert.FromFunc<object, bool>(obj => true);
            // The window's command loads a new collection, and it can always run.
            win.DataContext = new ActionCommand(setUIBinding, canSetUIBinding);

            //Execute set default display size for min/max thumb size indices and validation
            setUIWindowThumbSize(win, defaultConfig.thumbSize);

            //Image view combobox index and data bindings
            bindCmbImageView(win, state, currentScale, displayHealthy, canvasCurrentImageColor, txtImageName_TextChanged);
            bindGUI(win, state, txtImageName_TextChanged, currentScale, displayHealthy);

            //Capture screen properties, set MainWindow width/height and showdialog
            win.Width = SystemParameters.WorkArea.Width;
            // The window fills the desktop work area, which excludes the taskbar.
            win.Height = SystemParameters.WorkArea.Height;

            //Set last scroll position and register window scroll changed event
            ScrollChangedEventHandler scrollChanged = (obj, args) => scrollCurrentUIImage(win, state, currentScale);

            //Initialize the current port, displayed image size value, slider thumb size and region boundaries
            setCurrentImageCanvasSize(win, state, win.canvasCurrentImage, scrollChanged, currentScale, displayHealthy);

            win.btnZoomIn.Click += delegate (Object sender, RoutedEventArgs args) {
                // The zoom buttons pass the keyboard zoom keys, so handleZoom treats them as those
                // keys.
                handleZoom(win, state, currentScale, displayHealthy, Key.OemPlus, "refreshFrames");
            };

            win.btnZoomOut.Click += delegate (Object sender, RoutedEventArgs args) {
                handleZoom(win, state, currentScale, displayHealthy, Key.OemMinus, "refreshFrames");
            };

            FSharpFunc<object, Unit> highlightRBC = FuncConvert.FromAction<object>(obj => {
                win.menuHightlightRBC.IsChecked = !win.menuHightlightRBC.IsChecked;
                // The flag follows the menu item, so the frames and the overlay agree on whether
                // healthy cells show.
                displayHealthy.Value = win.menuHightlightRBC.IsChecked;

                refreshFrames(win, state, txtImageName_TextChanged, currentScale, displayHealthy);
                refreshImageView(win, state, txtImageName_TextChanged, currentScale, displayHealthy);
            });
            FSharpFunc<object, bool> canHighlightRBC = FuncConvert.FromFunc<object, bool>(obj => true);
            win.menuHightlightRBC.Command = new ActionCommand(highlightRBC, canHighlightRBC);

            // Without a valid selection this first refresh leaves the view as it is.
            refreshImageView(win, state, txtImageName_TextChanged, currentScale, displayHealthy);

            // Run shows the window, blocks until the application shuts down, and returns its exit
            // code.
            return app.Run(win);
        }
    }
}

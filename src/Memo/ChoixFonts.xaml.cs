/*
 * Font and color chooser dialog for a TextBox passed to the constructor. It preselects the box's
 * current font family and typeface, copies the box's colors onto a sample box, and lets the user
 * drag over two images to take a foreground and a background color from their pixels. Marker
 * positions live in static arrays shared by every instance: savedPoints holds the committed pair,
 * and pickedPoints is edited while picking. The constructor reads both entries of savedPoints, so
 * SetCurrentPoints or ResetCurrentPoints must have run before it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Data.SqlServerCe;

namespace Memo
{
    /// <summary>
    /// Logique d'interaction pour ChoixFonts.xaml
    /// </summary>
    /// 
    public sealed partial class ChoixFonts : Window
    {
        /// <summary>
        /// True while the mouse button is held on a picking canvas; PickColor ignores mouse moves
        /// unless it is set.
        /// </summary>
        private bool _isClick = false;
        /// <summary>
        /// Default marker points, foreground first and background second, restored by
        /// ResetCurrentPoints. SetCurrentPoints copies them, so later picks never change this
        /// array.
        /// </summary>
        private static Point[] PosRef = new Point[2] { new Point(65, 65), new Point(10, 10) };
        /// <summary>
        /// Committed marker points, index 0 for foreground and 1 for background, read by
        /// GetCurrentPoints to place the markers.
        /// </summary>
        static Point[] savedPoints;
        /// <summary>
        /// Working copy edited while picking. OK commits it to savedPoints; Cancel drops it.
        /// </summary>
        static Point[] pickedPoints;
        TextBox _textbox;

        Color _colorBack = Colors.Transparent;

        public ChoixFonts(TextBox textbox)
        {
            InitializeComponent();

            _textbox = textbox;
            // Localized strings for the XAML bindings come from the shared text table.
            this.DataContext = SharedState.Texts;
            
            // Markers are placed from the committed points before pickedPoints is seeded from the
            // same points, so both start equal.
            SetCurrentFonts();
            ChangePosPickers();

            // Copies the two points into a new array, so picks made in this dialog leave savedPoints
            // unchanged until OK.
            pickedPoints = new Point[2] { savedPoints[0], savedPoints[1] };
            SetPicker();
            // Paired with Animations.Stop in ChoixFonts_Closed.
            Animations.Start();
            ChangeRess();

        }  

        /// <summary>
        /// Resizes the window to the size MainWindow.GetRes returns for the current size and
        /// width-to-height ratio; the font size it also returns is not used here.
        /// </summary>
        private void ChangeRess()
        {
            double fontsize2 = this.Width / this.Height;
            Point p1 = MainWindow.GetRes(new Point(this.Width, this.Height), fontsize2, out fontsize2);
            this.Width = p1.X;
            this.Height = p1.Y;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Moves both markers to the committed points with the same 4-unit offset PickColor uses,
        /// so a marker sits where the user last confirmed it.
        /// </summary>
        void ChangePosPickers()
        {
            foregroundMarker.SetValue(Canvas.LeftProperty, GetCurrentPoints()[0].X - 4);
            foregroundMarker.SetValue(Canvas.TopProperty, GetCurrentPoints()[0].Y - 4);
            backgroundMarker.SetValue(Canvas.LeftProperty, GetCurrentPoints()[1].X - 4);
            backgroundMarker.SetValue(Canvas.TopProperty, GetCurrentPoints()[1].Y - 4);
        }

        /// <summary>
        /// Selects the list entries that match the target box's font. A family matches when its
        /// Source string is equal, and a typeface matches when its "Style Weight Stretch" text
        /// equals the box's own; for example, "Normal Bold Normal" matches only that exact
        /// combination. If nothing matches, the selection stays as it was.
        /// </summary>
        void SetCurrentFonts()
        {
            foreach (FontFamily item in fontListBox.Items)
            {
                if (item.Source == Main.FontFamily.Source)
                {
                    fontListBox.SelectedItem = item;
                    fontListBox.ScrollIntoView(item);
                    break;
                }
            }

            string style = Main.FontStyle.ToString() + " " + Main.FontWeight.ToString() + " " + Main.FontStretch.ToString();

            foreach (FamilyTypeface item2 in typefaceListBox.Items)
            {
                if ((item2.Style.ToString() + " " + item2.Weight.ToString() + " " + item2.Stretch.ToString()) == style)
                {
                    typefaceListBox.SelectedItem = item2;
                    typefaceListBox.ScrollIntoView(item2);
                    break;
                }
            }
        }

        /// <summary>
        /// The sample starts with the target box's current brushes; PickColor replaces them while
        /// the user drags.
        /// </summary>
        void SetPicker()
        {
            sampleTextBox.Foreground = Main.Foreground;
            sampleTextBox.Background = Main.Background;
        }        
        
        // Accesseur pour _textBox
        private TextBox Main
        {
            get { return _textbox; }
        }

        private void Main_Init(TextBox value)
        {
            _textbox = value;
        }

        private void okbutton_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPoints(pickedPoints);
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Markers go back to the committed points, because the picks made in this dialog are
        /// dropped and only pickedPoints held them.
        /// </summary>
        private void cancelbutton_Click(object sender, RoutedEventArgs e)
        {
            ChangePosPickers();
            this.DialogResult = false;
            this.Close();
        }

        private void StartPick(object sender, MouseButtonEventArgs e)
        {
            _isClick = true;
        }

        private void EndPick(object sender, MouseButtonEventArgs e)
        {
            _isClick = false;
        }

        /// <summary>
        /// Takes the pixel under the mouse on whichever image canvas raised the event and applies
        /// it to the matching side of the sample box. Any point outside the image makes
        /// CroppedBitmap throw, and the outer catch ends the handler with nothing changed.
        /// </summary>
        private void PickColor(object sender, MouseEventArgs e)
        {
            if (_isClick == false)
                return;

            Ellipse ellip;
            Image im;

            Canvas sen = sender as Canvas;
            Point pt = Mouse.GetPosition(sen);

            if (sen == foregroundCanvas)
            {
                ellip = foregroundMarker;
                im = foregroundImage;
            }
            else
            {
                ellip = backgroundMarker;
                im = backgroundImage;
            }

            try
            {
                // The 1x1 crop is cut from the mouse position truncated to whole pixels, and
                // CopyPixels reads its 4 bytes with a stride of 4.
                CroppedBitmap crop = new CroppedBitmap(im.Source as BitmapSource, new Int32Rect((int)pt.X, (int)pt.Y, 1, 1));
                byte[] pixel = new byte[4];
                try
                {
                    crop.CopyPixels(pixel, 4, 0);
                }
                catch (Exception) { }

                ellip.SetValue(Canvas.LeftProperty, pt.X - 4);
                ellip.SetValue(Canvas.TopProperty, pt.Y - 4);

                sen.InvalidateVisual();

                Color color;
                // The bytes are read as blue, green, red, as in 32-bit BGR layouts, and alpha is
                // forced to 255. If CopyPixels failed, all bytes stay zero and the color is opaque
                // black.
                SetColorBack(color = Color.FromArgb(255, pixel[2], pixel[1], pixel[0]));
                SolidColorBrush brush = new SolidColorBrush(color);

                if (sen == foregroundCanvas)
                {
                    this.sampleTextBox.Foreground = brush;
                    // Only the working copy records the point; savedPoints changes on OK.
                    pickedPoints[0] = pt;
                }
                else
                {
                    this.sampleTextBox.Background = brush;
                    pickedPoints[1] = pt;
                }
            }
            catch (Exception) { }
        }

        private Color ColorBack()
        {
            return _colorBack;
        }

        private void SetColorBack(Color value)
        {
            if (_colorBack != value)
                _colorBack = value;

        }

        // Accesseurs
        public static Point[] GetCurrentPoints()
        {
            return savedPoints;

        }

        /// <summary>
        /// Stores a new two-element array holding copies of the first two points, so later edits to
        /// the caller's array do not reach savedPoints.
        /// </summary>
        public static void SetCurrentPoints(Point[] Points)
        {
            savedPoints = new Point[] {Points[0],Points[1]};
        }
        public static void ResetCurrentPoints()
        {
            SetCurrentPoints(PosRef);
        }

        /// <summary>
        /// A click with no mouse move still picks a color, because this handler sets the flag and
        /// calls PickColor directly.
        /// </summary>
        private void imageCanvas_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            _isClick = true;
            PickColor(sender, e);
        }

        private void ChoixFonts_Closed(object sender, System.EventArgs e)
        {
            Animations.Stop();
        }

    }
}

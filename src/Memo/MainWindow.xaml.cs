/*
 * Runs the main window of a calendar notebook that keeps one text note per day in the SQL Server
 * Compact table RemMonth, keyed by a dd/MM/yyyy string. The window opens only after the EntreeMDP
 * dialog is accepted. Display settings, the password hint and the window size are read from a
 * binary config file at start and written back in the same order on close. Every date change goes
 * through SelectDate, which sets DateActu, refreshes the day markers and loads the note through
 * FillDayTable into the shared table dt. Typing locks navigation through EnableControls until the
 * note is saved or reloaded, and a search fills tbFind, which the result buttons and F2/F3 step
 * through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;

namespace Memo
{
    public partial class MainWindow : Window
    {
        #region Default
        // Color
        public static LinearGradientBrush colorDay;
        /// <summary>
        /// The gradient brushes are static and are filled from window resources by LoadColors;
        /// colorYellow is the highlight for the selected day and month labels and the background of
        /// every year list item.
        /// </summary>
        public static LinearGradientBrush colorBlue;
        public static LinearGradientBrush colorYellow;
        /// <summary>
        /// Gray text brush from the system colors, given to the day and month labels by
        /// EnableControls while a note has unsaved edits.
        /// </summary>
        private SolidColorBrush ff;

        // Sauvegarde Charger config
        private BinaryFormatter formatteur = new BinaryFormatter { Binder = new ConfigBinder() };
        /// <summary>
        /// The config file lives in the folder of the executing assembly, not in the working
        /// directory, so it is found wherever the program is started from.
        /// </summary>
        private static string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private FileStream fh;
        private static string strDataFile = Path.Combine(appPath, "MemReg.memo");
        
        /// <summary>
        /// Indexed by Convert.ToByte of a condition: false gives 0 (Visible) and true gives 1
        /// (Hidden), so "hide when true" needs no if/else.
        /// </summary>
        private readonly Visibility[] dayBtn = { Visibility.Visible, Visibility.Hidden };
        //Couleur
        private Label currDate, chDate;

        //Propriétés
        private string PasswordHint;
        /// <summary>
        /// Static, so it keeps its value across MainWindow instances; a zero X means no size has
        /// been read or recorded yet, which LoadAppSize tests.
        /// </summary>
        private static Point AppSize = new Point();
        
        //Search
        private int iRes, nRes;

        // enregistrement du texte
        private bool saved;
        
        //Timers
        private DispatcherTimer dtSearch = new DispatcherTimer();
        /// <summary>
        /// Ticks once a second to refresh the clock in the status bar; dtSearch instead scrolls the
        /// search status text while a search is shown.
        /// </summary>
        private DispatcherTimer sbTimer = new DispatcherTimer();
        
        // Jour du mois
        private DataTable dt = new DataTable();
        
        // Recherche
        private DataTable tbFind = new DataTable();

        /// <summary>
        /// Starts with radius 0 in SetBlurEffect and is registered by name so that storyboards
        /// elsewhere can target it.
        /// </summary>
        public static BlurEffect blurEffect = new BlurEffect();

        // Base de données
        public static SqlCeConnection MainSqlCon;
        /// <summary>
        /// These static parameters are replaced by new instances inside FillDayTable and SaveText
        /// before each query, so their initial names and types here are not the ones sent; the
        /// static MainSqlCon just above is the connection every query uses.
        /// </summary>
        private static SqlCeParameter dateParam = new SqlCeParameter("@DateSelect", SqlDbType.NChar);
        private static SqlCeParameter lastDateParam = new SqlCeParameter("@Year", SqlDbType.NChar);
        private static SqlCeParameter txtR = new SqlCeParameter("@Txt", SqlDbType.NText);
        /// <summary>
        /// Holds the last command built by FillDayTable or SaveText; each query creates a new one.
        /// </summary>
        private static SqlCeCommand cmd;

        /// <summary>
        /// Set first in the constructor so that other windows can reach the running main window
        /// through this static field.
        /// </summary>
        public static MainWindow mainWindow;

        /// <summary>
        /// Restricts what the BinaryFormatter may create while reading the config file: each
        /// serialized type name is checked against a fixed list before it is resolved.
        /// </summary>
        private sealed class ConfigBinder : SerializationBinder
        {
            /// <summary>
            /// These are exactly the types the close handler writes: strings, ints, one double, a
            /// Point, a Point array and a Visibility value.
            /// </summary>
            private static readonly string[] allowedTypes =
            {
                "System.String", "System.Int32", "System.Double",
                "System.Windows.Point", "System.Windows.Point[]", "System.Windows.Visibility"
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the type name is compared; a name outside the list throws
                // SerializationException, which ends the read in the catch block of the loading
                // method.
                if (Array.IndexOf(allowedTypes, typeName) < 0)
                    throw new SerializationException(typeName);
                // throwOnError is true, so a listed name that cannot be resolved in the given
                // assembly also throws instead of returning null.
                return Type.GetType(typeName + ", " + assemblyName, true);
            }
        }

        #endregion

        #region Inits_Form

        public MainWindow()
        {
            try
            {
                mainWindow = this;
                InitializeComponent();
                
                // LoadColors must run before any label is highlighted, and LoadAppConfig must run
                // before LoadAppSize, because LoadAppSize applies the AppSize that the config file
                // has just supplied.
                LoadColors();
                SharedState.LoadLanguages();
                LoadAppConfig();
                LoadAppSize();

                // The stored hint is handed to the password dialog; if the dialog does not return
                // true, the window closes before the date, clock, options and lists are set up.
                EntreeMDP entree = new EntreeMDP(PasswordHint);
                if (!entree.ShowDialog().Value)
                {
                    Close();
                    return;
                }

                // The search panel stays hidden until btSearch shows it; its visibility is checked
                // later by MonthsInList, noteTextBox_KeyDown and noteTextBox_IsVisibleChanged.
                searchPanelGrid.Visibility = Visibility.Hidden;

                LoadCurrentDate();

                StartClock();

                LoadAppOptions();

                LoadMonthsInList();

                noteTextBox.Focus();

                SetBlurEffect();
            }

            catch(Exception e)
            {
                // Any failure during start-up is shown as a message box and construction ends
                // there, leaving the remaining steps undone.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// On first use, when X is 0, the current window size is recorded into AppSize; otherwise
        /// the stored size is applied to the window. For example, a file that stored 900 by 703
        /// resizes the window to 900 by 703.
        /// </summary>
        private void LoadAppSize()
        {
            if (AppSize.X == 0)
            {
                AppSize.X = Width;
                AppSize.Y = Height;
                return;
            }
            Width = AppSize.X;
            Height = AppSize.Y;
            InvalidateVisual();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // The context menus come from resources and are attached once the window's native
            // source exists.
            LoadContextMenus();
        }

        /// <summary>
        /// Scales a size by whole 50-pixel steps of the window height. step reduces to resactu.Y /
        /// 12, because steps is Round(603 / 50) = 12. With resactu (36, 24), ratio 1.5 and AppSize
        /// (900, 703): step 2, diff Round(100 / 50) = 2, giving (42, 28) and tooltipSize 14. With
        /// AppSize (700, 553): diff 1, giving (33, 22) and tooltipSize 11.
        /// </summary>
        public static Point GetRes(Point resactu, double ratio, out double tooltipSize)
        {
            Point baseSize = new Point(762, 603);
            double steps = Math.Round(baseSize.Y / 50);
            double diff;
            double step = 50 / (steps / (resactu.Y / 50));
            // The branch is chosen by comparing widths, while diff is computed from heights;
            // MidpointRounding.ToEven turns 2.5 steps into 2.
            if (AppSize.X > baseSize.X)
            {
                diff = Math.Round((AppSize.Y - baseSize.Y) / 50, MidpointRounding.ToEven);
                resactu = new Point(resactu.X + step * ratio * diff, resactu.Y + step * diff);
            }
            else
            {
                diff = Math.Round((baseSize.Y - AppSize.Y) / 50, MidpointRounding.ToEven);
                resactu = new Point(resactu.X - step * ratio * diff, resactu.Y - step * diff);
                diff = -diff;
            }
            // diff is negated in the shrinking branch so that tooltipSize drops below 12 by the
            // same number of steps.
            tooltipSize = 12 + diff;
            return resactu;
        }

        private void LoadContextMenus()
        {
            noteTextBox.ContextMenu = (ContextMenu)FindResource("NoteContextMenu");
            searchTextBox.ContextMenu = (ContextMenu)FindResource("SearchContextMenu");
        }

        private void LoadColors()
        {
            colorDay = (LinearGradientBrush)FindResource("DayColor");
            colorYellow = (LinearGradientBrush)FindResource("YellowColor");
            colorBlue = (LinearGradientBrush)FindResource("BlueColor");
            ff = (SolidColorBrush)FindResource(SystemColors.GrayTextBrushKey);
        }

        /// <summary>
        /// currDate is assigned before ColorEvents is called, so the label to clear and the label
        /// to highlight are the same one; it is cleared and then highlighted, which works on first
        /// use when no label was highlighted yet.
        /// </summary>
        private void LoadCurrentDate()
        {
            SelectDate(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            currDate = (Label)dayLabelPanel.Children[DateActu.Day - 1];
            ColorEvents(currDate, colorYellow, ref currDate);

            // The month labels in monthLabelGrid are indexed by month - 1, just as the day labels
            // in dayLabelPanel are indexed by day - 1.
            chDate = (Label)monthLabelGrid.Children[DateActu.Month - 1];
            ColorEvents(chDate, colorYellow, ref chDate);
        }

        private void StartClock()
        {
            // The handler is attached once here; since the constructor runs StartClock once, the
            // clock updates once per second.
            sbTimer.Tick += new EventHandler(sbTimer_Tick);
            sbTimer.Interval = new TimeSpan(0, 0, 1);
            sbTimer.Start();
        }

        /// <summary>
        /// Both year lists hold 1900 to 2100, which is 201 items, so a year's index is year - 1900,
        /// the same value the DateActu setter stores in SelectedIndex.
        /// </summary>
        private void LoadMonthsInList()
        {
            for (int i = 1900; i < 2101; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i;
                cbi.Background = colorYellow;
                // The item for the current year is selected while it is added, so the lists open
                // on that year.
                cbi.IsSelected = i == Year;
                yearComboBox.Items.Add(cbi);
            }
            for (int i = 1900; i < 2101; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i;
                cbi.Background = colorYellow;
                cbi.IsSelected = i == Year;
                searchYearComboBox.Items.Add(cbi);
            }
            // monthComboBox is zero-based, so January is index 0.
            monthComboBox.SelectedIndex = Month - 1;
        }

        /// <summary>
        /// Applies every stored display option; each value is read in the same order the close
        /// handler wrote it. If the file is missing, only the font-dialog points are reset and the
        /// XAML defaults stay.
        /// </summary>
        private void LoadAppOptions()
        {
            // Keys are the strings that FontStyle.ToString gives when the close handler saves the
            // style, so the saved text maps back to the FontStyle value.
            Dictionary<string, FontStyle> styles = new Dictionary<string, FontStyle>();
            styles.Add("Oblique", FontStyles.Oblique);
            styles.Add("Normal", FontStyles.Normal);
            styles.Add("Italic", FontStyles.Italic);

            try
            {
                if (File.Exists(strDataFile))
                {
                    // The stream is reopened from the start, so the hint, language and AppSize
                    // already read by LoadAppConfig are read and applied again before the font
                    // values.
                    fh = File.Open(strDataFile, FileMode.Open);
                    PasswordHint = (string)formatteur.Deserialize(fh);

                    SharedState.ChangeLanguage((string)formatteur.Deserialize(fh), new Control[] { this });

                    AppSize = (Point)formatteur.Deserialize(fh);

                    noteTextBox.FontFamily = new FontFamily((string)formatteur.Deserialize(fh));
                    noteTextBox.FontWeight = FontWeight.FromOpenTypeWeight((int)formatteur.Deserialize(fh));
                    noteTextBox.FontStyle = styles[(string)formatteur.Deserialize(fh)];
                    noteTextBox.FontStretch = FontStretch.FromOpenTypeStretch((int)formatteur.Deserialize(fh));
                    fontSizeSlider.Value = (double)formatteur.Deserialize(fh);
                    // The colors were saved as the brushes' ToString text, and ColorConverter
                    // turns that text back into a Color for a new SolidColorBrush.
                    noteTextBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString((string)formatteur.Deserialize(fh)));
                    noteTextBox.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString((string)formatteur.Deserialize(fh)));
                    ChoixFonts.SetCurrentPoints((Point[])formatteur.Deserialize(fh));
                    // Assigning through the AffJours property also sets the check mark of the
                    // show-days menu item.
                    AffJours = (Visibility)formatteur.Deserialize(fh);
                }
                else
                {
                    ChoixFonts.ResetCurrentPoints();
                }
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            finally
            {
                // The stream is closed in every case; a read error is shown first and leaves the
                // options read so far in place.
                fh?.Close();
            }
        }

        /// <summary>
        /// Reads only the first three values of the config file: the password hint, the language
        /// and the window size. These must be known before the password dialog and LoadAppSize run.
        /// </summary>
        private void LoadAppConfig()
        {
            try
            {
                if (!File.Exists(strDataFile))
                {
                    PasswordHint = string.Empty;

                    // Without a config file the language follows the installed UI culture: French
                    // when its two-letter code is "fr", otherwise English, and the hint is empty.
                    if (System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "fr")
                        SharedState.ChangeLanguage("Français", new Control[] { this });
                    else
                        SharedState.ChangeLanguage("English", new Control[] { this });
                    return;
                }
                fh = File.Open(strDataFile, FileMode.Open);
                PasswordHint = (string)formatteur.Deserialize(fh);

                SharedState.ChangeLanguage((string)formatteur.Deserialize(fh), new Control[] { this });

                AppSize = (Point)formatteur.Deserialize(fh);
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            finally
            {
                fh?.Close();
            }
        }

        private void SetBlurEffect()
        {
            // The name registration lets storyboards find the effect by name; radius 0 leaves the
            // window sharp until something animates it.
            RegisterName("blurEffect", blurEffect);
            blurEffect.Radius = 0;
            Effect = blurEffect;
        }

        /// <summary>
        /// Saves the settings when the window closes, in the order LoadAppConfig and LoadAppOptions
        /// read them.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // With no connection, or one already closed, nothing is written, but the finally
                // block still runs and calls base.OnClosed.
                if (MainSqlCon == null || MainSqlCon.State == ConnectionState.Closed)
                {
                    return;
                }
                // Only an open connection is closed; other states fall through to the save without
                // a Close call.
                if (MainSqlCon.State == ConnectionState.Open)
                {
                    MainSqlCon.Close();
                }
                // The file is created or truncated so the new values start at position zero; each
                // Deserialize at start-up takes the next object, so the order and types written
                // below must match the readers exactly.
                if (!File.Exists(strDataFile))
                    fh = File.Create(strDataFile);
                else
                    fh = File.Open(strDataFile, FileMode.Truncate);

                formatteur.Serialize(fh, PasswordHint);
                // The language is stored by its display name, which SharedState.ChangeLanguage
                // receives back on the next start.
                formatteur.Serialize(fh, SharedState.Texts["LanguageName"]);
                formatteur.Serialize(fh, AppSize);
                formatteur.Serialize(fh, noteTextBox.FontFamily.ToString());
                formatteur.Serialize(fh, noteTextBox.FontWeight.ToOpenTypeWeight());
                // FontStyle.ToString gives "Normal", "Italic" or "Oblique", the keys of the styles
                // dictionary in LoadAppOptions.
                formatteur.Serialize(fh, noteTextBox.FontStyle.ToString());
                formatteur.Serialize(fh, noteTextBox.FontStretch.ToOpenTypeStretch());
                formatteur.Serialize(fh, fontSizeSlider.Value);
                formatteur.Serialize(fh, noteTextBox.Foreground.ToString());
                formatteur.Serialize(fh, noteTextBox.Background.ToString());
                formatteur.Serialize(fh, ChoixFonts.GetCurrentPoints());
                formatteur.Serialize(fh, AffJours);
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                fh?.Close();
                // base.OnClosed sits in finally so that the Closed event is raised even after an
                // early return or a failed write.
                base.OnClosed(e);
            }
        }

        #endregion

        #region Changer de langage
        /// <summary>
        /// The menu item's Tag carries the language name, and the tooltips are passed along with
        /// the window so their texts switch too; the month index is read first so it can be
        /// restored afterwards.
        /// </summary>
        private void LanguageChange(object sender, RoutedEventArgs e)
        {
            int selMonth = monthComboBox.SelectedIndex;
            string language = (string)(sender as MenuItem).Tag;
            SharedState.ChangeLanguage(language, new Control[] { this, nextResultToolTip, previousResultToolTip, searchToolTip });

            MonthsInList(selMonth);
        }

        /// <summary>
        /// Refreshes every date-dependent text after a language change: the month list, the search
        /// summary, the no-results text, the weekday letters and DateActuChaine.
        /// </summary>
        private void MonthsInList(int selMon)
        {
            int minMonth = 0;
            int minYear = 0;

            // Selected again, so that the list shows the month in the new language.
            monthComboBox.SelectedIndex = -1;
            monthComboBox.SelectedIndex = selMon;

            // The search summary is rebuilt only while the search panel is shown; minMonth and
            // minYear just receive values that are not used here.
            if (searchPanelGrid.Visibility == Visibility.Visible)
            {
                searchStatusItem.Content = ToolTipInfoRes(ref minMonth, ref minYear);
            }
            // Both result buttons disabled is read as "no results", so the no-results text is
            // redrawn in the new language.
            if (previousResultButton.IsEnabled == false && nextResultButton.IsEnabled == false)
            {
                statusLabel.Content = tooltipNoResults();
            }

            // MonthDays is called directly because SelectDate with the same year and month skips
            // it; SelectDate still runs so the DateActu setter re-formats DateActuChaine in the
            // new culture.
            int daysInMonth = DateTime.DaysInMonth(Year, Month);
            MonthDays(daysInMonth);
            SelectDate(Year, Month, Day);
        }

        #endregion

        #region Find_Others

        #region Properties

        /// <summary>
        /// Uppercases the first character only; the rest is kept as is, for example "lun. 3 mars"
        /// becomes "Lun. 3 mars". An empty string throws ArgumentOutOfRangeException from
        /// Substring.
        /// </summary>
        private string Capitalize(string text)
        {
            text = text.Substring(0, 1).ToUpper() + text.Substring(1);
            return text;
        }

        #region DateActuProperty
        public static readonly DependencyProperty DateActuProperty =
            DependencyProperty.Register("DateActu", typeof(DateTime), typeof(MainWindow));
        /// <summary>
        /// The selected date; every date change goes through SelectDate, which assigns this
        /// property.
        /// </summary>
        public DateTime DateActu
        {
            get
            {
                return (DateTime)GetValue(DateActuProperty);
            }

            set
            {
                SetValue(DateActuProperty, value);
                // The display string is rebuilt on every assignment with the culture named in
                // Texts["Language"], so assigning the same date again after a language change
                // re-translates it.
                SetValue(DateActuChaineProperty, Capitalize(value.ToString("ddd d MMMM", new CultureInfo((string)SharedState.Texts["Language"]))));
                // SelectedIndex is the year's position in the year lists, which start at 1900; for
                // example 2024 gives 124.
                SetValue(SelectedIndexProperty, value.Year - 1900);
            }
        }

        #endregion

        #region DateActuChaineProperty
        // Using a DependencyProperty as the backing store for DateActuChaine.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DateActuChaineProperty =
            DependencyProperty.Register("DateActuChaine", typeof(string), typeof(MainWindow));
        /// <summary>
        /// Formatted text of DateActu; the DateActu setter writes it directly through SetValue, not
        /// through this property.
        /// </summary>
        public string DateActuChaine
        {
            get
            {
                return (string)GetValue(DateActuChaineProperty);
            }

            set
            {
                SetValue(DateActuChaineProperty, value);
            }
        }

        #endregion

        #region SelectedIndexProperty
        // Using a DependencyProperty as the backing store for SelectedIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(MainWindow));

        #endregion

        #region AffJoursProperty
        // Using a DependencyProperty as the backing store for AffJour.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AffJoursProperty =
            DependencyProperty.Register("AffJours", typeof(Visibility), typeof(MainWindow));

        #endregion

        #region Jours Année Mois

        // Date selectionnée
        public int Day
        {
            // Day, Month and Year are read-only views of DateActu, so they change only when
            // SelectDate assigns a new date.
            get
            {
                return DateActu.Day;
            }
        }

        public int Month
        {
            get
            {
                return DateActu.Month;
            }
        }

        public int Year
        {
            get
            {
                return DateActu.Year;
            }
        }

        #endregion

        // Calendar Selected Index
        public int SelectedIndex
        {
            // Year index stored by the DateActu setter; values run from 0 for 1900 to 200 for
            // 2100.
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        #region Get_Brushs_Static
        /// <summary>
        /// Static read-only access to the brushes loaded by LoadColors; it returns null until the
        /// first MainWindow has loaded them.
        /// </summary>
        public static LinearGradientBrush ColorBlue
        {
            get
            {
                return colorBlue;
            }
        }

        public static LinearGradientBrush ColorYellow
        {
            get
            {
                return colorYellow;
            }
        }

        #endregion

        /// <summary>
        /// Whether the weekday letters are shown; it is saved to and restored from the config file.
        /// </summary>
        public Visibility AffJours
        {
            get
            {
                return (Visibility)GetValue(AffJoursProperty);
            }
            set
            {
                // The menu check mark is updated only when the value is set through this property;
                // a direct SetValue on AffJoursProperty would leave it unchanged.
                SetValue(AffJoursProperty, value);

                if (value == Visibility.Visible)
                {
                    showDaysMenuItem.IsChecked = true;
                }
				else
				{
                    showDaysMenuItem.IsChecked = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Moves the highlight: the label held in chDate is reset to transparent on white, sel gets
        /// the given brush on black, and chDate then refers to sel.
        /// </summary>
        private void ColorEvents(Label sel, LinearGradientBrush act, ref Label chDate)
        {
            // The reset comes before the highlight so that when sel is already the highlighted
            // label, it ends highlighted rather than cleared.
            chDate.Background = Brushes.Transparent;
            chDate.Foreground = Brushes.White;

            sel.Background = act;
            sel.Foreground = Brushes.Black;

            chDate = sel;
        }

        private void sbTimer_Tick(object sender, EventArgs e)
        {
            clockStatusItem.Content = Capitalize(DateTime.Now.ToString("ddd d MMMM HH:mm:ss", new CultureInfo((string)SharedState.Texts["Language"])));
            // Forces WPF to re-evaluate the CanExecute state of commands once a second.
            CommandManager.InvalidateRequerySuggested();
        }

        private void btQuitter(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles clicks on month labels, which sit in a Grid, and on day labels, which sit in a
        /// StackPanel; the label's Tag holds the month or day number.
        /// </summary>
        private void ChangeSelectedDateContent(object sender, MouseButtonEventArgs e)
        {
            Label targ = sender as Label;
            int tag = Convert.ToByte(targ.Tag);

            if (targ.Parent is Grid)
            {
                // A month change keeps the year and clamps the day; for example, 31 January 2023
                // with February clicked becomes 28 February.
                if (SelectDate(Year, tag, VerifMaxDays(Year, tag, Day)))
				{
                    ColorEvents(targ, colorYellow, ref chDate);
                }
            }
            else if (targ.Parent is StackPanel)
            {
                // The highlight moves only if SelectDate succeeded, so a failed date leaves the
                // old label highlighted.
                if(SelectDate(Year, Month, tag))
				{
                    ColorEvents(targ, colorYellow, ref currDate);
                }
            }
            // Keyboard focus goes to the clicked label so that arrow keys and the mouse wheel move
            // from there.
            targ.Focus();
        }

        /// <summary>
        /// Returns Day capped at the month's length. When it caps, it also moves the day highlight
        /// to the last day, since the caller's click did not touch the day labels. The parameters
        /// shadow the Year, Month and Day properties.
        /// </summary>
        private int VerifMaxDays(int Year, int Month, int Day)
		{
            int daysInMonth = DateTime.DaysInMonth(Year, Month);
            if(Day > daysInMonth)
            {
                Day = daysInMonth;
                ColorEvents((Label)dayLabelPanel.Children[Day- 1], colorYellow, ref currDate);
            }
            return Day;
        }

        private void ChangeYear(object sender, MouseButtonEventArgs e)
        {
            int tYear = Year;
            if ((sender as Button).Name == "nextYearButton")
            { tYear++; }
            else
            { tYear--; }
            // The range 1900 to 2100 matches the year lists; for example, 29 February 2024 moved
            // forward becomes 28 February 2025 through VerifMaxDays.
            if (tYear < 2101 && tYear > 1899)
            {
                SelectDate(tYear, Month, VerifMaxDays(tYear, Month, Day));
            }
        }

        /// <summary>
        /// Central date change. It returns true when the date is valid; for an impossible date it
        /// shows the error and returns false, leaving DateActu unchanged.
        /// </summary>
        private bool SelectDate(int year, int month, int day)
		{
            // Compared against the old date before DateActu is replaced; on first use DateActu
            // still holds DateTime's default, so the month data is always built then.
            bool bYearMonth = Year != year || !(Month == month);
            try
            {
                DateActu = new DateTime(year, month, day);
                int nbrJMonth = DateTime.DaysInMonth(year, month);
                if (bYearMonth)
                {
                    // The note markers and the weekday letters are rebuilt only when the year or
                    // month changes; a day change within the month reuses them.
                    ShowDayAlerts(nbrJMonth);
                    MonthDays(nbrJMonth);
                }
                // Labels 29 to 31 are hidden for short months; for example, February 2023 has 28
                // days, so all three are hidden, and in 2024 only 30 and 31 are.
                dayLabel31.Visibility = dayBtn[Convert.ToByte(nbrJMonth < 31)];
                dayLabel30.Visibility = dayBtn[Convert.ToByte(nbrJMonth < 30)];
                dayLabel29.Visibility = dayBtn[Convert.ToByte(nbrJMonth < 29)];
                // LoadDayText runs last, after DateActu is set, because it queries by the new
                // date.
                LoadDayText();
                return true;
            }
            catch(Exception ex)
			{
                MessageBox.Show(ex.Message);
                return false;
			}
        }

        private void ShowDayAlerts(int numDays)
        {
            // fd and ld are the first and last day of the month as dd/MM/yyyy text, the same
            // format as the stored keys.
            string fd = new DateTime(Year, Month, 1).ToString("dd/MM/yyyy");
            string ld = new DateTime(Year, Month, numDays).ToString("dd/MM/yyyy");
            // The query text is formatted by FillDayTable with @facture and @out, which carry fd
            // and ld.
            FillDayTable("SELECT DateEnt FROM RemMonth WHERE DateEnt BETWEEN @facture AND @out ORDER BY DateEnt", fd, ld);

            foreach (Button q in dayButtonPanel.Children)
            { q.Visibility = Visibility.Hidden; }
            foreach (DataRow x in dt.Rows)
            {
                // BETWEEN compares dd/MM/yyyy as text, so notes of other months come back too.
                if (!((string)x.ItemArray[0]).EndsWith(fd.Substring(2)))
                    continue;
                // The filter above keeps rows ending in fd.Substring(2); for fd "01/03/2024" that
                // suffix is "/03/2024". Each kept row shows the marker button at index day - 1.
                int d = DateTime.ParseExact((string)x.ItemArray[0], "dd/MM/yyyy", null).Day;
                ((Button)dayButtonPanel.Children[d - 1]).Visibility = Visibility.Visible;
            }
        }

        #region TextBoxShowDaysOptions
        /// <summary>
        /// Writes the first letter of each weekday under the day numbers: all cells are first
        /// blanked and reset to gold, then days 1 to numDays are filled from DateActu's year and
        /// month.
        /// </summary>
        private void MonthDays(int numDays)
        {
            foreach (Label l in dayCellsPanel.Children)
            {
                l.Content = string.Empty; 
                l.Foreground = Brushes.Gold;
            }

            int d;
            Label lbl;
            string dayWeek;

            for (d = 1; d <= numDays; d++)
            {
                lbl = (Label)dayCellsPanel.Children[d - 1];
                // The abbreviated weekday name comes from the culture in Texts["Language"] and is
                // lowercased so it can be compared with Texts["Week_Dimanche"].
                dayWeek = new DateTime(Year, Month, d).ToString("ddd", new CultureInfo((string)SharedState.Texts["Language"])).ToLower();
                lbl.Content = dayWeek.Substring(0, 1).ToLower();

                // A day whose lowercased abbreviation equals Texts["Week_Dimanche"] is drawn in
                // dark orange instead of gold.
                if (dayWeek == (string)SharedState.Texts["Week_Dimanche"])
				{
                    lbl.Foreground = Brushes.DarkOrange;
				}
            }
        }

        #endregion

        /// <summary>
        /// Selects today and moves both highlights to it, as LoadCurrentDate does, but through the
        /// existing highlighted labels.
        /// </summary>
        private void GoToToday()
        {
            SelectDate(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            ColorEvents((Label)dayLabelPanel.Children[DateActu.Day - 1], colorYellow, ref currDate);
            ColorEvents((Label)monthLabelGrid.Children[DateActu.Month - 1], colorYellow, ref chDate);
        }

        private void OpenFontsForm(object sender, RoutedEventArgs e)
        {
            ChoixFonts ft = new ChoixFonts(noteTextBox);
            ft.Owner = this;
            // The chosen font settings are copied from the dialog's sample box only when the
            // dialog returns true; the size stays with fontSizeSlider.
            if (ft.ShowDialog().Value)
            {
                noteTextBox.FontFamily = ft.sampleTextBox.FontFamily;
                noteTextBox.FontStyle = ft.sampleTextBox.FontStyle;
                noteTextBox.FontWeight = ft.sampleTextBox.FontWeight;
                noteTextBox.FontStretch = ft.sampleTextBox.FontStretch;
                noteTextBox.Foreground = ft.sampleTextBox.Foreground;
                noteTextBox.Background = ft.sampleTextBox.Background;
            }
            noteTextBox.Focus();
        }

        /// <summary>
        /// Steps the font size by 1; any fractional part is removed by sdFonts_ValueChanged.
        /// </summary>
        private void btPlusMinus_FontSize(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Name == "fontSizeUpButton")
                fontSizeSlider.Value += 1;
            else
                fontSizeSlider.Value -= 1;
            noteTextBox.Focus();
        }

        /// <summary>
        /// Drops the fractional part of the slider value; for example, 14.6 becomes 14. Setting the
        /// value raises this handler again, but then the fraction is 0 and nothing changes.
        /// </summary>
        private void sdFonts_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            fontSizeSlider.Value -= (fontSizeSlider.Value - (int)fontSizeSlider.Value);
        }

        /// <summary>
        /// Restores the default note font, size and colors and resets the font dialog's stored
        /// points.
        /// </summary>
        private void btSetResetDefault(object sender, RoutedEventArgs e)
        {
            noteTextBox.FontFamily = new FontFamily("Comic Sans MS");
            noteTextBox.FontStyle = FontStyles.Normal;
            noteTextBox.FontWeight = FontWeights.Normal;
            noteTextBox.FontStretch = FontStretches.Normal;
            fontSizeSlider.Value = 14;
            noteTextBox.Foreground = Brushes.White;
            noteTextBox.Background = Brushes.Black;
            ChoixFonts.ResetCurrentPoints();
            noteTextBox.Focus();
        }

        private void ChangeSelectedYear(object sender, SelectionChangedEventArgs e)
        {
            // The handler acts only when the year box shows an item, so a selection change that
            // leaves it empty is ignored.
            if (yearComboBox.SelectionBoxItem.ToString() != string.Empty)
            {
                ComboBoxItem cbi = (ComboBoxItem)yearComboBox.SelectedItem;
                // The item content is the year number added by LoadMonthsInList; VerifMaxDays
                // clamps the day, for example 29 February to 28 in a non-leap year.
                int iYear = Convert.ToInt16(cbi.Content.ToString());
                SelectDate(iYear, Month, VerifMaxDays(iYear, Month, Day));
            }
        }

        /// <summary>
        /// Opens the password dialog and then reopens the shared connection.
        /// </summary>
        private void ChangerMotDePasse(object sender, RoutedEventArgs e)
        {
            ChangerMDP chmdp = new ChangerMDP(PasswordHint);
            chmdp.Owner = this;
            if(chmdp.ShowDialog().Value) //Modification du MDP courant
            {
                // On acceptance the connection string is rebuilt from CurrentPW, and each double
                // quote in it is doubled so it stays inside the quoted Password value.
                MainSqlCon.ConnectionString = "Data Source = \"BDMemos.sdf\"; Password=\"" + CurrentPW.Replace("\"", "\"\"") + "\"; Persist Security Info=False";
            }
            // The hint is taken from the dialog whether or not it was accepted.
            PasswordHint = chmdp.GetPasswordHint();
            try
            {
                // Open is attempted in both cases; a failure is only shown.
                MainSqlCon.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// An enabled save button means the note has unsaved edits; if DialogBox does not return
        /// true, the close is cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (saveNoteButton.IsEnabled)
            {
                DialogBox db = new DialogBox();
                db.Owner = this;
                if (!db.ShowDialog().Value)
                { e.Cancel = true; }
            }
        }

        /// <summary>
        /// Loads the note of DateActu into the text box. The saved flag is set only when the text
        /// will really change, because assigning the same text raises no TextChanged, and a flag
        /// left set would swallow the user's next edit.
        /// </summary>
        private void LoadDayText()
        {
            // Only @facture is used by this query; the empty second value goes into the unused
            // @out parameter.
            FillDayTable("SELECT DateEnt, Texte FROM RemMonth WHERE DateEnt = {0}", DateActu.ToString("dd/MM/yyyy"), string.Empty);
            string text;
            if (dt.Rows.Count > 0)
            {
                text = (string)dt.Rows[0].ItemArray[1];
                if (noteTextBox.Text != text)
                {
                    saved = true;
                }
                noteTextBox.Text = text;
                return;
            }
            // With no row for the day, the box is emptied, and the flag is set only if the box
            // held text.
            if (noteTextBox.Text != string.Empty)
            {
                saved = true;
                noteTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Separates loaded text from typed text: a change that follows LoadDayText only clears the
        /// flag and scrolls to the top; any other change is a user edit.
        /// </summary>
        private void noteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (saved)
            {
                saved = false;
                noteTextBox.ScrollToHome();
                return;
            }
            // false puts the window into editing mode: save and reload are enabled, navigation is
            // disabled, and labels turn gray.
            EnableControls(false, ff);
        }

        /// <summary>
        /// enabled true means browsing and false means editing; the save and reload buttons always
        /// take the opposite state of the navigation controls.
        /// </summary>
        private void EnableControls(bool enabled, SolidColorBrush brush)
        {
            saveNoteButton.IsEnabled = !enabled;
            reloadNoteButton.IsEnabled = !enabled;
            todayButton.IsEnabled = enabled;
            nextYearButton.IsEnabled = enabled;
            previousYearButton.IsEnabled = enabled;
            yearComboBox.IsEnabled = enabled;
            changePasswordMenuItem.IsEnabled = enabled;
            saveMenuItem.IsEnabled = enabled;
            previousResultButton.IsEnabled = enabled;
            nextResultButton.IsEnabled = enabled;
            cancelSearchButton.IsEnabled = enabled;
            searchTabItem.IsEnabled = enabled;
            toggleMenuItem.IsEnabled = enabled;

            // Entering editing mode while a search is shown closes the search, so its results
            // cannot move away from the unsaved note.
            if (saveNoteButton.IsEnabled && cancelSearchButton.Visibility == Visibility.Visible)
            {
                btCloseSearch(null, null);
            }

            // All day and month labels take the given brush, and then the highlighted day and
            // month are set back to black on their yellow background.
            foreach (Label l in dayLabelPanel.Children)
            {
                l.IsEnabled = enabled;
                l.Foreground = brush;
            }
            foreach (Label l in monthLabelGrid.Children)
            {
                l.IsEnabled = enabled;
                l.Foreground = brush;
            }
            ((Label)dayLabelPanel.Children[DateActu.Day - 1]).Foreground = Brushes.Black;
            ((Label)monthLabelGrid.Children[DateActu.Month - 1]).Foreground = Brushes.Black;
        }

        /// <summary>
        /// Writes the current note and then returns to browsing mode.
        /// </summary>
        private void SaveText(object sender, RoutedEventArgs e)
        {
            string sql = string.Empty;
            // The row is looked up again so that the choice among INSERT, UPDATE and DELETE
            // reflects the table as it is now.
            FillDayTable("SELECT DateEnt, Texte FROM RemMonth WHERE DateEnt = {0}", DateActu.ToString("dd/MM/yyyy"), string.Empty);

            // An existing row with empty text is deleted, and an existing row with text is
            // updated. A missing row is inserted only when there is text, so an empty note on an
            // empty day runs no SQL.
            if (dt.Rows.Count > 0)
            {
                if (noteTextBox.Text == string.Empty)
                    sql = "DELETE FROM RemMonth WHERE DateEnt = {0}";
                else
                    sql = "UPDATE RemMonth SET Texte = {1} WHERE DateEnt = {0}";
            }
            else if (noteTextBox.Text != string.Empty)
            {
                sql = "INSERT INTO RemMonth (DateEnt, Texte) VALUES ({0}, {1})";
            }

            if (sql != string.Empty)
            {
                try
                {
                    // The date and text go in as parameters; only their names, @facture and @Txt,
                    // are put into the SQL through string.Format.
                    dateParam = new SqlCeParameter("@facture", DateActu.ToString("dd/MM/yyyy"));
                    txtR = new SqlCeParameter("@Txt", noteTextBox.Text);
                    string query = string.Format(sql, dateParam.ParameterName, txtR.ParameterName);
                    cmd = new SqlCeCommand(query, MainSqlCon);
                    cmd.Parameters.Add(dateParam);
                    cmd.Parameters.Add(txtR);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            ((Button)dayButtonPanel.Children[Day - 1]).Visibility = dayBtn[Convert.ToByte(noteTextBox.Text == string.Empty)];
            // The marker button follows the result: it is visible when the note has text and
            // hidden when it is empty. EnableControls then unlocks navigation and restores white
            // labels.
            EnableControls(true, Brushes.White);
            noteTextBox.Focus();
        }

        /// <summary>
        /// Drops the edits by reloading the stored text after unlocking; LoadDayText sets the saved
        /// flag if the text differs, so the reload does not count as a new edit.
        /// </summary>
        private void ReloadText(object sender, RoutedEventArgs e)
        {
            EnableControls(true, Brushes.White);
            LoadDayText();
            noteTextBox.Focus();
        }

        /// <summary>
        /// Jumps to today's date and returns focus to the note.
        /// </summary>
        private void btToday(object sender, RoutedEventArgs e)
        {
            GoToToday();
            noteTextBox.Focus();
        }

        private void FillDayTable(string reqSTR, string firstD, string lastD)
        {
            // Without a connection the method returns before clearing, and dt keeps the rows of
            // the previous query.
            if (MainSqlCon == null)
            {
                return;
            }

            dateParam = new SqlCeParameter("@facture", firstD);
            lastDateParam = new SqlCeParameter("@out", lastD);

            // Only parameter names are placed into the SQL text; the values stay in the
            // parameters.
            string sql = string.Format(reqSTR, dateParam.ParameterName, lastDateParam.ParameterName);

            dt.Clear();

            cmd = new SqlCeCommand(sql, MainSqlCon);
            cmd.Parameters.Add(dateParam);
            cmd.Parameters.Add(lastDateParam);
            SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
            da.Fill(dt);
        }

        /// <summary>
        /// Arrow keys on a focused label move the selection; MoveSelection decides where.
        /// </summary>
        private void Label_KeyDown(object sender, KeyEventArgs e)
        {
            MoveSelection(sender, e.Key);
        }

        /// <summary>
        /// Wheel up acts as Left, the previous day or month, and wheel down acts as Right, but only
        /// while a label has keyboard focus.
        /// </summary>
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Key key;
            if (e.Delta > 0)
                key = Key.Left;
            else
                key = Key.Right;

            if (Keyboard.FocusedElement is Label)
            {
                MoveSelection(Keyboard.FocusedElement, key);
            }
        }

        /// <summary>
        /// Moves the day or month selection with wrap-around by calling the click handler on the
        /// target label with a synthetic left-button event.
        /// </summary>
        private void MoveSelection(object sender, Key key)
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            UIElementCollection labels;
            Label lbl = sender as Label;
            int next = 0;
            int max;
            // Tag is the label's day or month number, starting at 1.
            int current = Convert.ToByte(lbl.Tag);
            int daysInMonth = DateTime.DaysInMonth(Year, Month);

            // A label in the Grid is a month, with 12 positions; otherwise it is a day, bounded by
            // the current month's length.
            if (lbl.Parent is Grid)
            {
                max = 12;
                labels = monthLabelGrid.Children;
            }
            else
            {
                max = daysInMonth;
                labels = dayLabelPanel.Children;
            }

            if (key == Key.Right)
            {
                // Wrap-around example: Right on day 31 of a 31-day month goes to 1, and Left on
                // day 1 goes to 31.
                next = current == max ? 1 : current + 1;
            }
            else if (key == Key.Left)
            {
                next = current == 1 ? max : current - 1;
            }
            else if (key == Key.Up)
            {
                // Days always number more than 12, so Up on a day acts like Right. For months, Up
                // from 1 to 4 adds 8 and from 5 to 12 subtracts 4; for example, 3 goes to 11 and 7
                // goes to 3.
                if (max > 12)
                    next = current == max ? 1 : current + 1;
                else if (current < 5)
                    next = current + 8;
                else
                    next = current - 4;
            }
            else if (key == Key.Down)
            {
                // Down is the mirror of Up: for a day it acts like Left, and for months above 8 it
                // subtracts 8 and otherwise adds 4; for example, 10 goes to 2 and 6 goes to 10.
                if (max > 12)
                    next = current == 1 ? max : current - 1;
                else if (current > 8)
                    next = current - 8;
                else
                    next = current + 4;
            }

            // Any other key leaves next at 0 and does nothing.
            if (next != 0)
            {
                ChangeSelectedDateContent(labels[next - 1], args);
            }
        }

        /// <summary>
        /// Focus that reaches the today button is handed back to the element that had it before.
        /// </summary>
        private void todayButton_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            e.OldFocus.Focus();
        }

        /// <summary>
        /// Builds the search summary text and reports the filters through the ref arguments, with 0
        /// meaning all months or all years; Search relies on this 0.
        /// </summary>
        private string ToolTipInfoRes(ref int mm, ref int yy)
        {
            string month;

            if ((bool)allMonthsRadio.IsChecked)
            {
                month = (string)SharedState.Texts["Tip_AllMonths"];
                mm = 0;
            }
            else
            {
                month = monthComboBox.Text;
                // The reported month is 1-based, so the first list entry gives 1.
                mm = monthComboBox.SelectedIndex + 1;
            }

            string year;
            if ((bool)allYearsRadio.IsChecked)
            {
                year = (string)SharedState.Texts["Tip_AllYears"];
                yy = 0;
            }
            else
            {
                year = searchYearComboBox.Text;
                // When a single year is chosen, the year box text is parsed as a number.
                yy = Convert.ToInt16(searchYearComboBox.Text);
            }

            // Both check boxes are shown with the same pair of yes/no texts, Tip_MatchCase_True
            // and Tip_MatchCase_False.
            string separateWords = (bool)wholeWordCheckBox.IsChecked ? (string)SharedState.Texts["Tip_MatchCase_True"] : (string)SharedState.Texts["Tip_MatchCase_False"];

            string matchCase = (bool)caseSensitiveCheckBox.IsChecked ? (string)SharedState.Texts["Tip_MatchCase_True"] : (string)SharedState.Texts["Tip_MatchCase_False"];

            return string.Concat(SharedState.Texts["Tip_Month"], month, SharedState.Texts["Tip_Year"], year,
                SharedState.Texts["Tip_WholeWord"], separateWords, SharedState.Texts["Tip_MatchCase"], matchCase, " ");
        }

        /// <summary>
        /// The ten spaces on each side leave a gap when the text is scrolled by ScrollSearchLabel.
        /// </summary>
        private string tooltipNoResults()
        {
            string espace = new string(' ', 10);
            return espace + (string)SharedState.Texts["NO_RESULTS"] + espace;
        }

        /// <summary>
        /// Runs a search from the search tab. An empty query only returns focus to the box.
        /// </summary>
        private void btSearch(object sender, RoutedEventArgs e)
        {
            int m = 0, y = 0;
            resultCountLabel.Content = string.Empty;
            statusLabel.Content = string.Empty;
            // The scroll timer of a former search would read the status cleared above.
            dtSearch.Stop();

            if (searchTextBox.Text == string.Empty)
            {
                searchTextBox.Focus();
                return;
            }
            searchPanelGrid.Visibility = Visibility.Visible;
            cancelSearchButton.Visibility = Visibility.Visible;
            string chaine = new string(' ', 10);
            // The query text padded with ten spaces on each side is what ScrollSearchLabel rotates
            // every 150 ms.
            statusLabel.Content = chaine + searchTextBox.Text + chaine;
            // A new timer is created for each search, after the old one has been stopped above.
            dtSearch = new DispatcherTimer();
            dtSearch.Tick += new EventHandler(ScrollSearchLabel);
            dtSearch.Interval = new TimeSpan(0, 0, 0, 0, 150);
            dtSearch.Start();

            // ToolTipInfoRes must run before Search because it sets m and y, the filters Search
            // uses.
            searchStatusItem.Content = ToolTipInfoRes(ref m, ref y);

            Search(searchTextBox.Text, m, y);
            // With results, the result buttons are shown and the note tab is selected, so the
            // first match chosen by Search is visible.
            if (tbFind.Rows.Count > 0)
            {
                previousResultButton.Visibility = Visibility.Visible;
                nextResultButton.Visibility = Visibility.Visible;
                noteTabItem.IsSelected = true;
                noteTextBox.Focus();
            }
            else
            {
                previousResultButton.Visibility = Visibility.Hidden;
                nextResultButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Also called by EnableControls with null arguments; it stops the scrolling timer and
        /// clears the results.
        /// </summary>
        private void btCloseSearch(object sender, RoutedEventArgs e)
        {
            searchPanelGrid.Visibility = Visibility.Hidden;
            searchTabItem.Visibility = Visibility.Visible;
            searchStatusItem.Content = string.Empty;
            dtSearch.Stop();
            tbFind.Clear();
            noteTextBox.Focus();
        }

        /// <summary>
        /// Moves the first character to the end, for example "abc" becomes "bca", so repeated ticks
        /// scroll the text.
        /// </summary>
        private void ScrollSearchLabel(object sender, EventArgs e)
        {
            string text = (string)statusLabel.Content;
            string first = text.Substring(0, 1);
            text = text.Remove(0, 1);
            text = text.Insert(text.Length, first);
            statusLabel.Content = text;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Fills tbFind with the notes that contain the text and then selects the first result.
        /// iRes is the zero-based position of the shown result and nRes is the result count; both
        /// restart at 0 here.
        /// </summary>
        private void Search(string text, int month, int year)
        {
            string sql = string.Empty;
            tbFind = new DataTable();
            char before, after;
            SqlCeCommand command = new SqlCeCommand();
            command.Connection = MainSqlCon;
            SqlCeParameter textParam = new SqlCeParameter("@Txt", text);
            SqlCeParameter monthParam = new SqlCeParameter("@Month", month);
            SqlCeParameter yearParam = new SqlCeParameter("@Year", year);
            iRes = 0;
            nRes = 0;

            bool matchCase = caseSensitiveCheckBox.IsChecked == true;
            bool wholeWord = wholeWordCheckBox.IsChecked == true;

            // month 0 and year 0 mean no filter, as set by ToolTipInfoRes, so one of four queries
            // is chosen.
            if (month == 0 && year == 0)
            {
                sql = string.Format("SELECT DateEnt, Texte FROM RemMonth WHERE Texte LIKE '%' + {0} + '%' ORDER BY DateEnt",
                    textParam.ParameterName);
            }
            else if (month == 0 && year != 0)
            {
                sql = string.Format("SELECT DateEnt, Texte FROM RemMonth WHERE Texte LIKE '%' + {0} + '%' AND CONVERT(int, SUBSTRING(DateEnt, 7, 4)) = {1} ORDER BY DateEnt",
                    textParam.ParameterName, yearParam.ParameterName);
            }
            else if (month != 0 && year == 0)
            {
                // The filters cut the month and year out of the dd/MM/yyyy key with 1-based
                // SUBSTRING: for "05/03/2024", positions 4 and 5 give 03 and positions 7 to 10
                // give 2024.
                sql = string.Format("SELECT DateEnt, Texte FROM RemMonth WHERE Texte LIKE '%' + {0} + '%' AND CONVERT(int, SUBSTRING(DateEnt, 4, 2)) = {1} ORDER BY DateEnt",
                    textParam.ParameterName, monthParam.ParameterName);
            }
            else
            {
                sql = string.Format("SELECT DateEnt, Texte FROM RemMonth WHERE Texte LIKE '%' + {0} + '%' AND CONVERT(int, SUBSTRING(DateEnt, 4, 2)) = {1} AND CONVERT(int, SUBSTRING(DateEnt, 7, 4)) = {2} ORDER BY DateEnt",
                    textParam.ParameterName, monthParam.ParameterName, yearParam.ParameterName);
            }

            command.CommandText = sql;
            SqlCeDataAdapter adapter = new SqlCeDataAdapter(command);
            // All three parameters are attached whatever branch was chosen; only the names in the
            // chosen query are referenced.
            command.Parameters.Add(monthParam);
            command.Parameters.Add(yearParam);
            command.Parameters.Add(textParam);
            adapter.Fill(tbFind);

            // LIKE gives a broad first match; when whole-word or match-case is checked, each row
            // is checked again in code and dropped if no occurrence passes.
            if (wholeWord || matchCase)
            {
                for (int i = 0; i < tbFind.Rows.Count; i++)
                {
                    string content = (string)tbFind.Rows[i].ItemArray[1];
                    // Occurrences are found ignoring case first, so match-case can then test the
                    // exact characters at each position.
                    int index = content.IndexOf(text, StringComparison.CurrentCultureIgnoreCase);

                    // Each occurrence is tried in turn; the note is dropped when none is left.
                    for (; index >= 0; index = content.IndexOf(text, index + 1, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (wholeWord)
                        {
                            // The start and end of the note count as a space, so a match at either
                            // edge has no word neighbor on that side.
                            before = index == 0 ? ' ' : content[index - 1];
                            after = index + text.Length >= content.Length ? ' ' : content[index + text.Length];

                            if (IsInsideWord(before, after))
                            {
                                continue;
                            }
                        }

                        if (matchCase)
                        {
                            string found = content.Substring(index, text.Length);
                            // The exact substring is compared with case sensitivity; a difference
                            // only in case makes the loop try the next occurrence.
                            if (string.Compare(found, text, false) != 0)
                            {
                                continue;
                            }
                        }
                        break;
                    }
                    // index below 0 means the loop ran out of occurrences; after the row is
                    // removed, i is decremented so the row that moved into slot i is checked next.
                    if (index < 0)
                    {
                        tbFind.Rows.RemoveAt(i);
                        i--;
                    }
                }
            }

            // The first result is shown at once; Previous starts disabled, and Next is enabled
            // only when there is more than one result.
            if (tbFind.Rows.Count > 0)
            {
                nRes = tbFind.Rows.Count;
                ShowSearchResult();
                previousResultButton.IsEnabled = false;
                nextResultButton.IsEnabled = nRes > 1;
                return;
            }

            statusLabel.Content = tooltipNoResults();
            previousResultButton.IsEnabled = false;
            nextResultButton.IsEnabled = false;
        }

        /// <summary>
        /// True when either neighbor is a digit ('0' to '9') or an ASCII character from '@' to 'z',
        /// which covers both letter cases and the signs between them. Any other character,
        /// including non-ASCII letters, counts as a word boundary.
        /// </summary>
        private bool IsInsideWord(char before, char after)
        {
            return (before > '/' && before < ':') || (before > '?' && before < '{')
                || (after > '/' && after < ':') || (after > '?' && after < '{');
        }

        /// <summary>
        /// Shows result iRes: updates the "n / total" counter, selects its date, which loads the
        /// note, and moves both highlights.
        /// </summary>
        private void ShowSearchResult()
        {
            resultCountLabel.Content = (iRes + 1).ToString() + " / " + nRes.ToString();
            DateTime date = DateTime.ParseExact((string)tbFind.Rows[iRes].ItemArray[0], "dd/MM/yyyy", null);
            SelectDate(date.Year, date.Month, date.Day);
            ColorEvents((Label)dayLabelPanel.Children[DateActu.Day - 1], colorYellow, ref currDate);
            ColorEvents((Label)monthLabelGrid.Children[DateActu.Month - 1], colorYellow, ref chDate);
            // The selection goes to the first occurrence found ignoring case; the whole-word and
            // match-case options are not applied here.
            int index = noteTextBox.Text.IndexOf(searchTextBox.Text, StringComparison.CurrentCultureIgnoreCase);
            noteTextBox.Select(index, searchTextBox.Text.Length);
            noteTextBox.SelectionStart = index;
            // Clears the flag so that the next change to the text counts as a user edit.
            saved = false;
        }

        /// <summary>
        /// Advances to the next result. With nRes 3, iRes goes from 0 to 1 with both buttons
        /// enabled, then from 1 to 2, where Next becomes disabled.
        /// </summary>
        private void NextResult(object sender, MouseButtonEventArgs e)
        {
            if (nRes > 0 && iRes + 1 < nRes)
            {
                iRes++;
                ShowSearchResult();
                noteTextBox.Focus();
                noteTabItem.IsSelected = true;
            }
            if (iRes + 1 >= nRes)
            {
                nextResultButton.IsEnabled = false;
            }
            if (iRes > 0)
            {
                previousResultButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Steps back one result; at iRes 0 Previous is disabled, and Next is re-enabled while a
        /// later result exists.
        /// </summary>
        private void PreviousResult(object sender, MouseButtonEventArgs e)
        {
            if (nRes > 0 && iRes > 0)
            {
                iRes--;
                ShowSearchResult();
                noteTextBox.Focus();
                noteTabItem.IsSelected = true;
            }
            if (iRes == 0)
            {
                previousResultButton.IsEnabled = false;
            }
            if (iRes + 1 < nRes)
            {
                nextResultButton.IsEnabled = true;
            }
        }

        private void noteTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 and F3 act only while the search panel is visible and the matching button is
            // enabled, the same rules as the mouse.
            if (e.Key == Key.F2 && previousResultButton.IsEnabled && searchPanelGrid.IsVisible)
            {
                PreviousResult(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                return;
            }
            if (e.Key == Key.F3 && nextResultButton.IsEnabled && searchPanelGrid.IsVisible)
            {
                NextResult(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
            }
        }

        private void noteTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While a search is shown, the note box takes focus again whenever its visibility
            // changes, for example on return to the note tab.
            if (searchPanelGrid.IsVisible)
            {
                noteTextBox.Focus();
            }
        }

        #region Options_Calendar
        /// <summary>
        /// Both menu handlers set AffJours through the property so the menu check mark follows.
        /// </summary>
        private void ChangeShowWeek_Days(object sender, RoutedEventArgs e)
        {
            AffJours = Visibility.Visible;
        }

        private void ChangeHideWeek_Days(object sender, RoutedEventArgs e)
        {
            AffJours = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// Static password text that ChangerMotDePasse places into the connection string.
        /// </summary>
        public static string CurrentPW { get; set; }

        #region Close_MainWindow
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape minimizes the application's main window instead of closing it.
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
            }
        }
        #endregion
        #region APropos_App
        /// <summary>
        /// Opens the about box as a modal dialog owned by this window.
        /// </summary>
        private void btAPropos(object sender, RoutedEventArgs e)
        {
            APropos ap = new APropos();
            ap.Owner = this;
            ap.ShowDialog();
        }
        #endregion
        private void btzoomP(object sender, RoutedEventArgs e)
        {
            // The window grows only while its new height stays within the primary screen height.
            if (rootWindow.Height + 50 > SystemParameters.PrimaryScreenHeight)
            { return; }
            // Width grows by 50 times the aspect ratio so that the proportions are kept; for
            // example, 800 by 600 becomes about 866.7 by 650.
            double rap = rootWindow.Width / rootWindow.Height;
            rootWindow.Width += 50 * rap;
            rootWindow.Height += 50;
            rootWindow.InvalidateVisual();
            // The new size is kept in the static AppSize, which the close handler saves for the
            // next start.
            AppSize.X = rootWindow.ActualWidth;
            AppSize.Y = rootWindow.ActualHeight;
            // All three tooltips are set to one more than the next-result tooltip's size, so they
            // stay equal.
            searchToolTip.FontSize = previousResultToolTip.FontSize = nextResultToolTip.FontSize = nextResultToolTip.FontSize + 1;
        }

        private void btzoomM(object sender, RoutedEventArgs e)
        {
            // Shrinking stops before the height would fall below half the primary screen height;
            // otherwise it mirrors btzoomP with -50 and a font size one smaller.
            if (rootWindow.Height - 50 < SystemParameters.PrimaryScreenHeight / 2)
            { return; }
            double rap = rootWindow.Width / rootWindow.Height;
            rootWindow.Width -= 50 * rap;
            rootWindow.Height -= 50;
            rootWindow.InvalidateVisual();
            AppSize.X = rootWindow.ActualWidth;
            AppSize.Y = rootWindow.ActualHeight;
            searchToolTip.FontSize = previousResultToolTip.FontSize = nextResultToolTip.FontSize = nextResultToolTip.FontSize - 1;
        }

        #region Sauvegarde_BDD
        /// <summary>
        /// Opens the database backup dialog, passing it the current password hint.
        /// </summary>
        private void BaseSauv(object sender, RoutedEventArgs e)
        {
            BaseSave sr = new BaseSave(PasswordHint);
            sr.Owner = this;
            sr.ShowDialog();
        }
        #endregion

        #endregion
    }
} 

/*
 * Password prompt that opens the memo database. OK builds a SQL Server Compact connection string
 * from the typed password and opens it into the static MainWindow.MainSqlCon; success stores the
 * password in MainWindow.CurrentPW and closes the dialog with a true result. Failure shows a
 * localized error for two seconds on a DispatcherTimer and clears the password. An invalid
 * database format gets a single upgrade attempt before the open is tried again.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlServerCe;
using System.IO;
using System.Windows.Threading;

namespace Memo
{
    /// <summary>
    /// Logique d'interaction pour EntreeMDP.xaml
    /// </summary>
    /// 


    public sealed partial class EntreeMDP : Window
    {
        /// <summary>
        /// Hides the error text two seconds after a failure; Start is called on failure and Stop on
        /// the next attempt or tick.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        private string currentMDP;       
        /// <summary>
        /// setlocation runs only when this field equals "tous".
        /// </summary>
        private string tous = "t";

        public EntreeMDP(string passwordHint)
        {
            try
            {
                InitializeComponent();
                this.DataContext = SharedState.Texts;
                promptTextBlock.Text = passwordHint;
                passwordBox.Focus();
                // The password box takes the shared context menu from the resource dictionary.
                passwordBox.ContextMenu = (ContextMenu)FindResource("contextMenu");

                timer.Tick += new EventHandler(timer_Tick);
                timer.Interval = new TimeSpan(0, 0, 2);
                ChangeRess();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        void ChangeRess()
        {
            double aspectRatio = this.Width / this.Height;
            double fontsize;
            Point p1 = MainWindow.GetRes(new Point(this.Width, this.Height), aspectRatio, out fontsize);
            this.Width = p1.X;
            this.Height = p1.Y;
            // The font size from GetRes goes to this window's hint tooltip and three tooltips on
            // the main window. The shared context menu later reads searchToolTip's size to scale
            // its items.
            hintToolTip.FontSize = MainWindow.mainWindow.searchToolTip.FontSize = MainWindow.mainWindow.previousResultToolTip.FontSize = MainWindow.mainWindow.nextResultToolTip.FontSize = fontsize;
            this.InvalidateVisual();
        }

        void BTNok_Click(object sender, RoutedEventArgs e)
        {

            bool called = false;
            passwordBox.Focus();

            // An empty password returns before any connection is tried, and any error text shown
            // earlier stays visible.
            if (passwordBox.Password == string.Empty)
                return;
            
            timer.Stop();
            
            errorTextBlock.Visibility = Visibility.Hidden;

            string errmsg;
            string pwd = passwordBox.Password;
            // Double quotes in the password are doubled so the value stays inside its quoted
            // field: a"b becomes Password="a""b".
            string connstring = "DataSource = \"BDMemos.sdf\"; Password=\""+pwd.Replace("\"", "\"\"")+"\"";

            // The loop runs again only through the continue after an upgrade; a success or a
            // reported failure both reach the break below.
            while (true)
            {
                try
                {                
                    MainWindow.MainSqlCon = new SqlCeConnection(connstring);
                    MainWindow.MainSqlCon.Open();

                    MainWindow.CurrentPW = pwd;
                    this.DialogResult = true;
                    if (tous == "tous")
                        setlocation(pwd);

                    this.Close();               
                                         
                }
                catch (System.Exception ex)
                {
                    // An old database format is upgraded once, then the open is tried again. The
                    // called flag stops a second upgrade; a failed upgrade gets its message below.
                    if (ex is SqlCeInvalidDatabaseFormatException && !called)
                    {
                        try
                        {
                            SqlCeEngine engine = new
                            SqlCeEngine(connstring);
                            engine.Upgrade();
                            called = true;
                            continue;
                        }
                        catch (System.Exception upgradeEx)
                        {
                            ex = upgradeEx;
                        }
                    }
                    // Database errors are sorted by their native error number, and any other
                    // exception gets the generic unknown-error text.
                    if (ex is SqlCeException)
                    {
                        int error;

                        error = (ex as SqlCeException).NativeError;

                        switch (error)
                        {
                            case 25028: // connexion impossible
                                errmsg = (string)SharedState.Texts["MEMO_ERREUR_BD"];
                                break;
                            case 25046: // Mauvais MDP
                                errmsg = (string)SharedState.Texts["MEMO_ERREUR_MDP"];
                                break;
                            default:
                                // Unlisted native errors show their number followed by a period,
                                // after the localized prefix.
                                errmsg = (string)SharedState.Texts["MEMO_ERREUR_INCONNU1"] + " " + (ex as SqlCeException).NativeError.ToString() + ".";
                                break;
                        }
                    }
                    else
                        errmsg = (string)SharedState.Texts["MEMO_ERREUR_INCONNU"];                                
                    
                    errorTextBlock.Text = errmsg;
                    errorTextBlock.Visibility = Visibility.Visible;
                    timer.Start();
                    passwordBox.Password = string.Empty;
                    // The failed connection is closed so MainSqlCon is not left open.
                    if (MainWindow.MainSqlCon != null)
                        MainWindow.MainSqlCon.Close();
                }
                break;
            }

        }

        private void Annuler_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();

        }
  
        private void timer_Tick(object sender, EventArgs e)
        {
            errorTextBlock.Visibility = Visibility.Hidden;
            timer.Stop();
            // Asks WPF to re-query command CanExecute states after the error text is hidden.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        string GetLocation()
        {
            return currentMDP;
        }

        void SetLocation(string value)
        {
            currentMDP = value;
        }

        /// <summary>
        /// Writes the given string followed by a line break to locationstrs.txt in a Memos folder
        /// under the user's application data. The folder is created first, and any earlier file is
        /// overwritten.
        /// </summary>
        void setlocation(string MDP)
        {
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Directory.CreateDirectory(appdata + @"\Memos");

            StringBuilder s1 = new StringBuilder();
            s1.AppendLine(MDP);

            using (StreamWriter sortie = new StreamWriter(appdata + @"\Memos\locationstrs.txt"))
            {
                sortie.Write(s1.ToString());
            }

        }


    }
}

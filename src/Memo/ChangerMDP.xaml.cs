/*
 * Password-change dialog for the SQL Server Compact database BDMemos.sdf. The constructor stores
 * the given hint, attaches the contextMenu resource to the three inputs, closes the main window's
 * connection if it is open, and starts the blur. Edit compacts the database under the new
 * password, updates MainWindow.CurrentPW and the stored hint, and shows a status message. A
 * two-second timer then hides the message and, after a success, closes the dialog with
 * DialogResult true; Cancel closes it with false.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Principal;
using System.Windows.Threading;

namespace Memo
{
	public sealed partial class ChangerMDP : System.Windows.Window
	{
		private SqlCeConnection sqlCon;
		private DispatcherTimer TimerMsg = new DispatcherTimer();
		private bool successOp = false;

		public ChangerMDP(string passwordHint)
		{
			this.InitializeComponent();
			this.DataContext = 
			SharedState.Texts;
			SetPasswordHint(passwordHint);
			LoadContextMenus();
			SetBDAccess();
			// Hides the status message after two seconds and closes the dialog once a change
			// succeeded.
			TimerMsg.Tick += new EventHandler(TimerMsg_Tick);
			TimerMsg.Interval = new TimeSpan(0, 0, 2);
			this.CurrentPassword.Focus();
			Animations.Start();
			Resize();
		}

		void Resize()
		{
			double aspectRatio = this.Width/this.Height;
			double fontSize;
			Point p = Memo.MainWindow.GetRes(new Point(this.Width, this.Height), aspectRatio, out fontSize);
			this.NewPasswordTip.FontSize = fontSize;
			this.HintTip.FontSize = fontSize;
			this.Width = p.X;
			this.Height = p.Y;
			this.InvalidateVisual();
		}

		/// <summary>
		/// Borrows the main window's connection instead of opening one and closes it, so no open
		/// connection holds the database while Compact runs. Edit closes it again in its finally
		/// block.
		/// </summary>
		void SetBDAccess()
		{
			if (MainWindow.MainSqlCon == null)
				return;
			this.sqlCon = MainWindow.MainSqlCon;
			if (this.sqlCon.State == ConnectionState.Open)
				this.sqlCon.Close();
		}

		void LoadContextMenus()
		{
			this.CurrentPassword.ContextMenu = 
			(ContextMenu)this.FindResource("contextMenu");
			this.NewPasswordInput.ContextMenu = 
			(ContextMenu)this.FindResource("contextMenu");
			this.PasswordHintInput.ContextMenu = 
			(ContextMenu)this.FindResource("contextMenu");
		}

		protected override void OnInitialized(EventArgs e) 
		{
			base.OnInitialized(e);
		}

		void Edit(object sender, RoutedEventArgs e)
		{
			string sCon1, sCon2, solution;
			string pwOld = this.CurrentPassword.Password;
			string newPassword = this.NewPasswordInput.Text;
			solution = string.Empty;
			// sCon1 opens the database with the old password; sCon2, with an empty Data Source,
			// names the new password the compaction gives it. Quotes are doubled as in EntreeMDP.
			sCon1 = "Data Source=\"BDMemos.sdf\";Password=\"" + pwOld.Replace("\"", "\"\"") + "\";";
			sCon2 = "Data Source=;Password=\"" + newPassword.Replace("\"", "\"\"") + "\";";
			// If either box is empty, the engine is skipped and only PasswordEmpty is shown.
			if (pwOld == string.Empty || (newPassword == string.Empty))
			{
				solution = 
				(string)SharedState.Texts["PasswordEmpty"];
			}
			else
			{
				this.successOp = false;
				try
				{
					// Display(false) disables the window and shows UpdateMsg before the compaction
					// blocks the UI thread.
					this.Display(false);
					SqlCeEngine engine = new SqlCeEngine(sCon1);
					// First call rebuilds in place; the second, whose destination has no Data
					// Source, rebuilds in place under the new password of sCon2.
					engine.Compact(null);
					engine.Compact(sCon2);
					MainWindow.CurrentPW = newPassword;
					// Stores the hint box text for GetPasswordHint, not the value written to
					// CurrentPW.
					this.SetPasswordHint(this.PasswordHintInput.Text);
					this.PasswordHintInput.Text = string.Empty;
					this.CurrentPassword.Password = string.Empty;
					this.NewPasswordInput.Text = string.Empty;
					solution = 
					(string)SharedState.Texts["PasswordChanged"];
					this.successOp = true;
					
				}
				catch(Exception ex1)
				{
					// Native error 25140 gets the BadPasswordExpFR text, and any other SQL CE
					// error shows BadPasswordExp with its code. Other exceptions show
					// MEMO_ERREUR_INCONNU, and the current password box is cleared in every case.
					if (ex1 is SqlCeException)
					{
						int errorExp = (ex1 as SqlCeException).NativeError;
						{
							if(errorExp == 25140)
							{
								solution = 
								(string)SharedState.Texts["BadPasswordExpFR"];
							}
							else
							{
								solution = 
								(string)SharedState.Texts["BadPasswordExp"]+
								" " +
								(ex1 as SqlCeException).NativeError.ToString() +
								"\r\n" +
								"----------------------------------";
							}
						}
					}
					else
						solution = 
						(string)SharedState.Texts["MEMO_ERREUR_INCONNU"];
					this.CurrentPassword.Password = string.Empty;
				}
				finally
				{
					// The window is re-enabled only on failure; after a success it stays disabled
					// until the timer closes it.
					if(!this.successOp)
						this.Display(true);
					if(this.sqlCon != null)
						this.sqlCon.Close();
				}
			}
			this.StatusText.Text = solution;
			this.StatusText.Visibility = Visibility.Visible;
			TimerMsg.Start();
			this.CurrentPassword.Focus();
		}

		/// <summary>
		/// Starts as the hint given to the constructor and is replaced by the hint box text after a
		/// successful change.
		/// </summary>
		string passwordHint;
		/// <summary>
		/// Records the hint that GetPasswordHint returns.
		/// </summary>
		void SetPasswordHint(string hint)
		{
			this.passwordHint = hint;
		}

		void Display(bool on)
		{
			this.IsEnabled = on;
			if (!on)
			{
				this.OkButton.Content = 
				SharedState.Texts["UpdateMsg"];
				// Invoking an empty delegate at Render priority lets pending rendering run, so the
				// disabled state and new button text appear before Compact starts.
				Dispatcher.Invoke((DispatcherPriority.Render), (new Action(delegate {})));
				return;
			}
			this.OkButton.Content = 
			SharedState.Texts["UpdateContent"];
		}

		public string GetPasswordHint()
		{
			return this.passwordHint;
		}

		/// <summary>
		/// InvalidateRequerySuggested makes command bindings re-check CanExecute once the status
		/// message is hidden.
		/// </summary>
		void TimerMsg_Tick(object sender, EventArgs e)
		{
			this.StatusText.Visibility = Visibility.Hidden;
			TimerMsg.Stop();
			CommandManager.InvalidateRequerySuggested();
			if (this.successOp)
			{
				this.DialogResult = true;
				this.Close();
			}
		}

		void OnClicked(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		void WindowClosed(object sender, EventArgs e)
		{
			Animations.Stop();
		}
	}
}

/*
 * Dialog that makes a read-only copy of the BDMemos.sdf database in the executable's folder, named
 * Copie_de_<baseName>.mnk, or that name with a numeric suffix when it is taken. If the
 * delete-others radio is checked, OnClicked first deletes every Copie_de_*.mnk in that folder,
 * clearing the read-only attribute so Delete can succeed. Opening blurs the main window and
 * closing removes the blur.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Memo
{
	public sealed partial class BaseSave : System.Windows.Window
	{
		/// <summary>
		/// Set by the constructor and used only to build the copy's file name.
		/// </summary>
		string baseName = string.Empty;

		public BaseSave(string baseName)
		{
			this.InitializeComponent();
			this.DataContext = 
			SharedState.Texts;
			this.baseName = baseName;
			string info = 
			(string)SharedState.Texts["BaseSaveInfo"];
			this.MessageLabel.Content = 
			new TextBlock { Text = info, TextWrapping = TextWrapping.Wrap };
			Animations.Start();
			Resize();
		}

		void Resize()
		{
			double aspectRatio = this.Width/this.Height;
			double fontSize;
			Point p = Memo.MainWindow.GetRes(new Point(this.Width, this.Height), aspectRatio, out fontSize);
			this.CopyTip.FontSize = fontSize;
			this.DeleteTip.FontSize = fontSize;
			this.Width = p.X;
			this.Height = p.Y;
			this.InvalidateVisual();
		}

		protected override void OnInitialized(EventArgs e) 
		{
			base.OnInitialized(e);
		}

		void Copy(string sPath)
		{
			string fileName = "BDMemos.sdf";
			string copyName = "Copie_de_" + this.baseName + ".mnk";
			string sourcePath = Path.Combine(sPath, fileName);
			string targetPath = Path.Combine(sPath, copyName);
			// When the plain name is taken, tries suffixes _2 up to _9999 and copies to the first
			// free name. For example, with Copie_de_A.mnk and Copie_de_A_2.mnk present, the copy
			// becomes Copie_de_A_3.mnk.
			if (File.Exists(targetPath))
			{
				int ext = copyName.IndexOf(".mnk");
				string sCopyPath;
				for (int i = 2; i < 10000; i++)
				{
					string modificator = "_" + i.ToString();
					// The number goes before the dot: "Copie_de_X.mnk" becomes "Copie_de_X_2.mnk",
					// which the "Copie_de_*.mnk" search still matches.
					string targetName = copyName.Insert(ext, modificator);
					sCopyPath = Path.Combine(sPath, targetName);
					if (!File.Exists(sCopyPath))
					{
						File.Copy(sourcePath, sCopyPath);
						// Marks the copy read-only; the delete branch in OnClicked resets this
						// before deleting.
						File.SetAttributes(sCopyPath, FileAttributes.ReadOnly);
						break;
					}
				}
					
			}
			else
			{
				File.Copy(sourcePath, targetPath);
				File.SetAttributes(targetPath, FileAttributes.ReadOnly);
			}
		}

		void OnClicked(object sender, RoutedEventArgs e)
		{
			string APPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			if (DeleteOthersRadio.IsChecked == true)
			{
				string[] files = Directory.GetFiles(APPath, "Copie_de_*.mnk", SearchOption.TopDirectoryOnly);
				for (int i = 0; i < files.Length; i++)
				{
					string sourcePath = Path.Combine(APPath, "BDMemos.sdf");
					if (string.Equals(files[i], sourcePath, StringComparison.CurrentCultureIgnoreCase))
						continue;
					File.SetAttributes(files[i], FileAttributes.Normal);
					File.Delete(files[i]);
				}
			}
			this.Copy(APPath);
		}

		void WindowClosed(object sender, EventArgs e)
		{
			Animations.Stop();
		}
	}
}

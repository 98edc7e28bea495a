/*
 * About dialog that shows the localized Version text in a wrapping block and sizes itself through
 * MainWindow.GetRes. It blurs the main window while open and removes the blur when closed. Its
 * button builds a donation URL from the current region and opens it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Resources;
using System.Security;
using System.Windows.Automation;
using System.Windows.Markup;

namespace Memo
{
	public sealed partial class APropos : System.Windows.Window
	{
		public APropos()
		{
			this.InitializeComponent();
			this.DataContext = 
			SharedState.Texts;
			string info = 
			(string)SharedState.Texts["Version"];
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
			this.Width = p.X;
			this.Height = p.Y;
			this.InvalidateVisual();
		}

		protected override void OnInitialized(EventArgs e) 
		{
			base.OnInitialized(e);
		}

		void WindowClosed(object sender, EventArgs e)
		{
			Animations.Stop();
		}

		void OnClicked(object sender, RoutedEventArgs e)
		{
			string siteUrl = "http://donations.example";
			string name = "Memo";
			// The region name and ISO currency symbol fill the lc and currency_code fields, e.g.
			// FR and EUR for France.
			string region = System.Globalization.RegionInfo.CurrentRegion.Name;
			string currency = System.Globalization.RegionInfo.CurrentRegion.ISOCurrencySymbol;
			string url =
						"https://www.paypal.com/cgi-bin/webscr?cmd=_xclick" +
						"&business=" +
						siteUrl +
						"&lc=" +
						region +
						"&item_name=" +
						name +
						"&currency_code=" +
						currency +
						"&bn=" +
						"PP%2dDonationsBF";
			// On .NET Framework, Process.Start on a URL has the shell open it in the default
			// browser.
			Process.Start(url);
		}
	}
}

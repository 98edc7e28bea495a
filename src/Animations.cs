using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

public static class Animations
{
	/// <summary>
	/// Shared by every dialog; Start and Stop calls from different windows act on this one
	/// instance.
	/// </summary>
	static Storyboard storyboard = new Storyboard();
	static DoubleAnimation animation = new DoubleAnimation();

	static Animations()
	{
		animation.Duration = TimeSpan.FromMilliseconds(300);
		Storyboard.SetTargetName(animation, "blurEffect");
		Storyboard.SetTargetProperty(animation, new PropertyPath(BlurEffect.RadiusProperty));
		storyboard.Children.Add(animation);
	}

	/// <summary>
	/// Blurs the main window (MainWindow.blurEffect) while a dialog is open.
	/// </summary>
	public static void Start()
	{
		animation.To = 8;
		storyboard.Begin(Memo.MainWindow.mainWindow, true);
	}

	/// <summary>
	/// Takes the blur off again when the dialog closes.
	/// </summary>
	public static void Stop()
	{
		animation.To = 0;
		storyboard.Begin(Memo.MainWindow.mainWindow, true);
	}
}

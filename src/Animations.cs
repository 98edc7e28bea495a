using System.Windows.Media.Animation;

public static class Animations
{
	/// <summary>
	/// Shared by every dialog; Start and Stop calls from different windows act on this one
	/// instance.
	/// </summary>
	static Storyboard storyboard = new Storyboard();
	static DoubleAnimation animation = new DoubleAnimation();
}

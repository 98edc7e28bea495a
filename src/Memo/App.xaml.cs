/*
 * Application class for Memo; its constructor does nothing of its own.
 */
namespace Memo
{
	public sealed partial class App : System.Windows.Application
	{
		public App()
		{
		}
	}
}

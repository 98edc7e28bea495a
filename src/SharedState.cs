using System.Collections.Generic;

public static class SharedState
{
	/// <summary>
	/// Never assigned here; every dialog reads keys from it, so it must be filled before any dialog
	/// is built.
	/// </summary>
	public static Dictionary<string, object> Texts;
	public static Dictionary<string, object> Options = new Dictionary<string, object>();
	public static Dictionary<string, object> Values = new Dictionary<string, object>();
	public static Dictionary<string, Dictionary<string, object>> Sections = new Dictionary<string, Dictionary<string, object>>();
}

using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

public static class SharedState
{
	/// <summary>
	/// The current language's section of Sections, set by ChangeLanguage; every dialog reads keys
	/// from it, so a language must be chosen before any dialog is built.
	/// </summary>
	public static Dictionary<string, object> Texts;
	public static Dictionary<string, object> Options = new Dictionary<string, object>();
	public static Dictionary<string, object> Values = new Dictionary<string, object>();
	public static Dictionary<string, Dictionary<string, object>> Sections = new Dictionary<string, Dictionary<string, object>>();

	/// <summary>
	/// Loads each language's texts from LocalizedStrings into Sections, keyed by its LanguageName:
	/// French is the neutral language, English the "en" one.
	/// </summary>
	public static void LoadLanguages()
	{
		foreach (CultureInfo culture in new CultureInfo[] { CultureInfo.InvariantCulture, new CultureInfo("en") })
		{
			Dictionary<string, object> texts = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in LocalizedStrings.ResourceManager.GetResourceSet(culture, true, false))
				texts.Add((string)entry.Key, entry.Value);
			Sections[(string)texts["LanguageName"]] = texts;
		}
	}

	/// <summary>
	/// Makes Texts the section of the language named, and the DataContext of each control passed.
	/// </summary>
	public static void ChangeLanguage(string language, Control[] controls)
	{
		Texts = Sections[language];
		foreach (Control control in controls)
			control.DataContext = Texts;
	}
}

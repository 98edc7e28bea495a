/// <summary>
///   Une classe de ressource fortement typée pour la recherche des chaînes localisées, etc.
/// </summary>
// Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
// via un outil comme ResGen ou Visual Studio.
// Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
// avec l'option /str ou régénérez votre projet VS.
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedStrings
{
	/// <summary>
	/// Created on the first read of ResourceManager.
	/// </summary>
	private static global::System.Resources.ResourceManager resourceMan;
	private static global::System.Globalization.CultureInfo resourceCulture;

	internal LocalizedStrings()
	{
	}

	/// <summary>
	///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
	/// </summary>
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
	internal static global::System.Resources.ResourceManager ResourceManager
	{
		get
		{
			if (object.ReferenceEquals(resourceMan, null))
			{
				global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Memo.src.LocalizedStrings", typeof(LocalizedStrings).Assembly);
				resourceMan = temp;
			}
			return resourceMan;
		}
	}
}

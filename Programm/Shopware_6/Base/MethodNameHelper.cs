namespace Shopware_6.Base
{
	/// <summary>
	/// Name "Klasse.Methode" für Fehlermeldungen.
	/// </summary>
	public static class MethodNameHelper
	{
		public static string CallerMemberName(string ClassName, string MemberName)
			=> ClassName + "." + MemberName;
	}
}

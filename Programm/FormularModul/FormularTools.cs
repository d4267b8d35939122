namespace FormularModul
{
	/// <summary>
	/// Eine Art Bündelung der Funktionen für den Formular-Austausch:
	/// </summary>
	public class FormularTools
	{
		#region Konstanten

		/// <summary>
		/// Bitmaske für Sonderformulare
		/// </summary>
		public const int FormularBits	= 0x7FFFFC00;
		/// <summary>
		/// Bitmaske für Formulare
		/// </summary>
		public const int MaskeBits		= 0x00FF0000;
		/// <summary>
		/// Bitmaske für Module (alle Einstellungen für ein Modul)
		/// </summary>
		public const int ModulBits		= 0x7F000000;
		/// <summary>
		/// Bitmaske für Reiter
		/// </summary>
		public const int SubMaskeBits	= 0x0000FC00;
		/// <summary>
		/// Bitmaske für Variante
		/// </summary>
		public const int VarianteBits	= 0x000003FF;
		/// <summary>
		/// Bitposition des Feldbits für Vendorspezifische Varianten
		/// </summary>
		public const int VendorMask		= 0x00000200;
		/// <summary>
		/// Bitmaske mit Bits die ein eingebautes Modul angeben.
		/// Das '&' mit der Variante angeben, um zu prüfen ob es sich um ein Vendormodul handelt.
		/// </summary>
		public const int VendorVarBits	= VarianteBits & ~VendorMask;

		#endregion

		public static readonly bool bExportDataSets;
		public static readonly bool bOverrideForms;
		public static readonly bool bVendorForms;
	}
}

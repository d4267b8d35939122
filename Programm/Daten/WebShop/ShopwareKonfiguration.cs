/*
 * Exposes the Shopware connection settings of the current tenant. Non-blank values in the current
 * user's profile override the tenant's user name, client ID, secret and password.
 * ShopwareModusAktiv combines the module flag, the license, the activation and the completeness of
 * the settings to decide whether Shopware mode is on.
 */
using System;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary.Misc;
using CallaTia;
using CallaTia.Basis;
using Daten.WebShop;

namespace Daten.WebShop
{
	public static class ShopwareKonfiguration
	{
		public static ShopwareVersion Version => Mandant.Current.ShopwareVersion;
		public static DateTime? ErstelldatumBestellung => Mandant.Current.ShopwareErstelldatumBestellung;
		/// <summary>
		/// True only when the tenant has Shopware enabled and the current user profile has Webshop
		/// set. A missing user or profile yields false.
		/// </summary>
		public static bool IstAktiv => Mandant.Current.ShopwareAktiv && User.Current?.Profile?.Webshop == true;
		public static decimal ImportIntervallMinuten => Mandant.Current.ShopwareImportIntervallMinuten;
		public static decimal ZeitabweichungSekunden => Mandant.Current.ShopwareZeitabweichungSekunden;
		public static int? Port => Mandant.Current.ShopwarePort;

		public static string Benutzer
		{
			get
			{
				var benutzerWert = User.Current?.Profile?.ShopwareBenutzer;
				return string.IsNullOrWhiteSpace(benutzerWert) ? Mandant.Current.ShopwareBenutzer ?? string.Empty : benutzerWert;
			}
		}

		public static string ClientID
		{
			get
			{
				var benutzerWert = User.Current?.Profile?.ShopwareClientID;
				return string.IsNullOrWhiteSpace(benutzerWert) ? Mandant.Current.ShopwareClientID ?? string.Empty : benutzerWert;
			}
		}

		public static string ClientSecret
		{
			get
			{
				var benutzerWert = User.Current?.Profile?.ShopwareClientSecret;
				return string.IsNullOrWhiteSpace(benutzerWert) ? Mandant.Current.ShopwareClientSecret ?? string.Empty : benutzerWert;
			}
		}

		public static string Host => Mandant.Current.ShopwareHost ?? string.Empty;

		public static string Passwort
		{
			get
			{
				var benutzerWert = User.Current?.Profile?.ShopwarePasswort;
				return string.IsNullOrWhiteSpace(benutzerWert) ? Mandant.Current.ShopwarePasswort ?? string.Empty : benutzerWert;
			}
		}

		public static string Uri => Mandant.Current.ShopwareUri ?? string.Empty;

		public static bool IstKonfigurationVollständig()
		{
			return !string.IsNullOrWhiteSpace(Uri) &&
				   !string.IsNullOrWhiteSpace(ClientID) &&
				   !string.IsNullOrWhiteSpace(ClientSecret);
		}

		/// <summary>
		/// Caches the license check. Nix means not checked yet; after the first check it holds Ja
		/// or Nein, and the shown code never resets it.
		/// </summary>
		private static eTriState shopwareAktiv = eTriState.Nix;
		public static bool ShopwareModusAktiv()
		{
			// A disabled module returns false before the license is looked up, so the cache stays
			// unset.
			if (!ShopwareHelper.ShopwareV6_Modul_aktiv)
				return false;
			if (shopwareAktiv == eTriState.Nix)
				shopwareAktiv = Lizenzen.GetLicenseCount(LizenzTyp.Shopware6Anbindung) > 0 ? eTriState.Ja : eTriState.Nein;
			if (shopwareAktiv != eTriState.Ja)
				return false;

			// Any exception while reading the tenant or user settings counts as inactive.
			try
			{
				return IstAktiv && IstKonfigurationVollständig();
			}
			catch
			{
				return false;
			}
		}
	}
}

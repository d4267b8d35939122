using System;
using System.Windows.Forms;

using DatabaseLibrary;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Diese Klasse bündelt die Formatierung immer wieder verwendeter Zeichenfolgen, z.B. Preisangaben.
	/// </summary>
	public static class Format
	{
		private static ZephirEinrichtung.ZephirEinrichtung einrichtung;

		private static ZephirEinrichtung.ZephirEinrichtung Einrichtung
		{
			// The settings are loaded lazily on first use and then cached for the process
			// lifetime, so later changes to them are not seen here.
			get { return einrichtung ?? ( einrichtung = ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung() ); }
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen maximal auf 4 Nachkommastellen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string AnzeigeMax4NKS( decimal Wert )
		{
			return AnzeigeMaxNKS( Wert, 4 );
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen auf die angegebene Menge von Nachkommastellen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		/// <param name="NKS">Die Anzahl von Nachkommastellen (max).</param>
		public static string AnzeigeMaxNKS( decimal Wert, int NKS )
		{
			// A negative digit count is clamped to 0. With 4 digits, 1.5 formats as "1.5000" and
			// is trimmed to "1.5", while 2 becomes "2.0000" and then "2".
			return Trim_NKS0( Wert.ToString( "n" + ( NKS < 0 ? 0 : NKS ) ) );
		}

		/// <summary>
		/// Gibt die Anzahl Nachkommastellen eines Wertes zurück.
		/// </summary>
		public static int AnzahlNKS( decimal Wert )
		{
			// The loop counts significant decimal digits: 1.25 becomes 12.5 and then 125, giving
			// 2. Because decimal keeps its scale, 1.50 also gives 1, and whole numbers give 0.
			int NKS = 0;
			decimal nWert = Wert;

			while( nWert != decimal.Truncate( nWert ) )
			{
				nWert *= 10;
				NKS++;
			}

			return NKS;
		}

		/// <summary>
		/// Formatiert ein Datum.
		/// </summary>
		public static string Date( ZephirDate Date, bool? MitUhrzeit = null )
		{
			if( Date == null )
			{
				return "";
			}
			// Passes null for the time option, so a time is shown only when one is set.
			return Format.Date( (DateTime?)Date.Datum, null );
		}

		/// <summary>
		/// Formatiert ein Datum.
		/// </summary>
		/// <param name="Date">Das zu formatierende Datum.</param>
		/// <param name="MitUhrzeit">Ob die Uhrzeit mit angezeigt werden soll. Bei <see langword="null"/> wird <code>ToShortDateString()</code>
		/// verwendet, falls die Zeit gleich Mitternacht ist, anderenfalls <code>ToShortDateString(), ToShortTimeString()</code>.</param>
		public static string Date( DateTime? Date, bool? MitUhrzeit = null )
		{
			if( !Date.HasValue )
				return string.Empty;

			// Nur Datum
			if( MitUhrzeit == false || ( !MitUhrzeit.HasValue && Date.Value.TimeOfDay.Ticks == 0 ) )
			{
				return Date.Value.ToShortDateString();
			}

			// Nur Uhrzeit
			if( Date.Value.Date == default )
			{
				return Date.Value.ToShortTimeString();
			}

			// Beides
			return Date.Value.ToShortDateString() + ", " + Date.Value.ToShortTimeString();
		}

		/// <summary>
		/// Formatiert die Angabe eines Einzelpreises zum Anzeigen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		/// <param name="NKS">Die Anzahl von Nachkommastellen (max).</param>
		public static string Einzelpreis( decimal Wert, int NKS )
		{
			return Wert.ToString( "n" + NKS );
		}

		/// <summary>
		/// Formatiert die Angabe eines Einzelpreises zum Anzeigen.
		/// Benutzt die maximale Angabe aus Einzelpreise VK oder Einzelpreise
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string EinzelpreisMax( decimal Wert )
		{
			// Uses the larger of the purchase and sales unit price digit settings, so both kinds
			// of price line up in width.
			return Wert.ToString( "n" + Math.Max( Einrichtung.EinzelpreiseNKS_VK, Einrichtung.EinzelpreiseNKS ) );
		}

		/// <summary>
		/// Formatiert die Angabe eines Einzelpreises zum Anzeigen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string EinzelpreisePPS( decimal Wert )
		{
			return Wert.ToString( "n" + Einrichtung.EinzelpreiseNKS_PPS );
		}

		/// <summary>
		/// Formatiert die Angabe eines Verkaufseinzelpreises zum Anzeigen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		/// <param name="NKS">Die Anzahl von Nachkommastellen (max).</param>
		public static string EinzelpreisVK( decimal Wert, int NKS )
		{
			return Wert.ToString( "n" + NKS );
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string Menge( this decimal Wert )
		{
			int NKS = AnzahlNKS( Wert );

			// At least the configured minimum of digits is always shown. More digits are shown
			// only when the value actually has them, for example 1.2345 with a minimum of 2 shows
			// all four.
			if( NKS <= Einrichtung.MengenAnzeigenMinNKS )
			{
				return Wert.ToString( "n" + Einrichtung.MengenAnzeigenMinNKS );
			}
			else
			{
				return Wert.ToString( "n" + NKS );
			}
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string Menge( this decimal? Wert )
		{
			return Wert == null ? string.Empty : Format.Menge( Wert.Value );
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen. Anzahl NKS auf im Bereich min/max (4).
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string NKSMinAnzeige( decimal Wert )
		{
			int NKS = AnzahlNKS( Wert );

			// The number of digits stays between the configured minimum and 4. Values with more
			// than 4 digits are rounded to 4 by the "n4" format.
			if( NKS > Einrichtung.MengenAnzeigenMinNKS && NKS <= 4 )
			{
				return Wert.ToString( "n" + NKS );
			}
			// zusätzliche Prüfung auf <=4 nötig, damit bei Angabe von z.B. 5 Nachkommastellen die letzte
			// nicht auf 0 abgeschnitten wird.
			else if( NKS <= 4 )
			{
				return Wert.ToString( "n" + Einrichtung.MengenAnzeigenMinNKS );
			}
			return Wert.ToString( "n" + 4 );
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen.
		/// </summary>
		/// <param name="WE">Der zu formatierende Wert.</param>
		public static string NKSMinAnzeige( WertEinheit WE )
		{
			return NKSMinAnzeige( WE.Wert );
		}

		/// <summary>
		/// Formatiert die Angabe einer Menge zum Anzeigen.
		/// </summary>
		/// <param name="WE">Der zu formatierende Wert.</param>
		public static string NKSMinAnzeigeWE( WertEinheit WE )
		{
			string s = NKSMinAnzeige( WE.Wert );
			if( WE.AktEinheit != null )
				s += " " + WE.AktEinheit.Einheitenzeichen;

			return s;
		}

		/// <summary>
		/// Formatiert Vorwahl und Nummer einer Telefonnummer zur Anzeige.
		/// </summary>
		/// <param name="Vorwahl">Die zu formatierende Vorwahl.</param>
		/// <param name="Nummer">Die zu formatierende Telefonnummer.</param>
		/// <param name="Vollenummer">Die vollständige Nummer; ist sie angegeben, wird sie statt Vorwahl und Nummer verwendet.</param>
		public static string Telefonnummer( string Vorwahl, string Nummer, string Vollenummer = "" )
		{
			// Slashes, dots and (except in the number) hyphens are replaced by spaces. Hyphens
			// inside the number are kept. All three arguments must be non-null.
			Vorwahl = Vorwahl.Replace( '/', ' ' ).Replace( '-', ' ' ).Replace( '.', ' ' ).Trim();
			Nummer = Nummer.Replace( '/', ' ' ).Replace( '.', ' ' ).Trim();
			Vollenummer = Vollenummer.Replace( '/', ' ' ).Replace( '-', ' ' ).Replace( '.', ' ' ).Trim();

			// A non-empty full number always takes priority. Without a number, the area code alone
			// yields an empty result.
			if( !string.IsNullOrEmpty( Vollenummer ) )
				return Vollenummer;

			else if( Nummer == "" )
				return "";

			// Fall: Nummer wurde komplett bei der Kontaktperson eingegeben
			else if( Vorwahl == "" )
				return Nummer;

			return Vorwahl + " " + Nummer;
		}

		/// <summary>
		/// Entfernt unnötige '0' aus dem Ende der Nachkommastellen.
		/// </summary>
		public static string Trim_NKS0( string Wert )
		{
			// Trimming only happens when the current culture's decimal separator is present.
			// Without that check, "100" would lose its zeros and become "1".
			string s = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			if( !string.IsNullOrEmpty( s ) && Wert.Contains( s ) )
				return Wert.TrimEnd( '0' ).TrimEnd( s[0] );
			else
				return Wert;
		}

		/// <summary>
		/// Formatiert die Angabe eines Wertes in Form eines Geldbetrages. NKS = Währungseinstellungen 
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string Währung( decimal Wert )
		{
			return Wert.ToString( "n" + Einrichtung.WährungsangabenNKS.ToString() );
		}

		/// <summary>
		/// Formatiert die Angabe eines Wertes in Form eines Geldbetrages.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		/// <param name="NKS">Die Anzahl von Nachkommastellen (max).</param>
		public static string Währung( decimal Wert, int NKS )
		{
			return Wert.ToString( "n" + NKS );
		}

		/// <summary>
		/// Formatiert die Angabe eines Wertes in Form eines Geldbetrages.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		/// <param name="Währung">Formatiert die Angabe entsprechend dieser Währung, ohne dass ein Wechselkurs verwendet wird.</param>
		/// <remarks>Das Währungszeichen selber wird nicht eingefügt.</remarks>
		public static string Währung( decimal Wert, Währung Währung )
		{
			return Wert.ToString( "n" + Währung.Nachkommastellen );
		}

		/// <summary>
		/// Formatiert die Angabe Zeiten ohne historische Einheitenangaben.
		/// </summary>
		/// <param name="Wert">Der zu formatierende Wert.</param>
		public static string Zeiten( WertEinheit Wert )
		{
			return Wert.ToString( "n4" );
		}

		/// <summary>
		/// Setzt die Anzahl an Nachkommastellen eines (dezimalen) Wertes.
		/// </summary>
		/// <param name="Nks">Die gewünschte Anzahl an Nachkommastellen im Ausgabestring.</param>
		/// <remarks>Z.b. 12.232456.SetNks(4) wäre 12.2325</remarks>
		public static string SetNks( this decimal Wert, int Nks )
		{
			// Always shows exactly Nks digits, rounding as needed. With Nks = 4, 12.232456 becomes
			// 12.2325. Output follows the current culture's separator.
			return string.Format( "{0:0." + new string( '0', Nks ) + "}", Wert );
		}
	}
}

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Daten;

using NHunspell;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Bildet die notwendigen Funktionalitäten für die Rechtschreibung des Programms.
	/// </summary>
	/// <remarks>
	/// Stellt die Sprachdaten für die deutsche Rechtschreibung bereit, aktuell noch keine Programmierung für das Browsing von auszuwählenden Sprach-/Rechtschreib-Daten.
	/// </remarks>
	public sealed class Rechtschreibung
	{
		/// <summary>
		/// Each thread gets its own Hunspell instances, created lazily on first use. Task.Run
		/// workers therefore load the dictionaries again on each new pool thread.
		/// </summary>
		[ThreadStatic]
		private static Hunspell threadHunspellDeutsch;

		[ThreadStatic]
		private static Hunspell threadHunspellEnglisch;

		[ThreadStatic]
		private static Hunspell threadHunspellFranzösisch;

		[ThreadStatic]
		private static Hunspell threadHunspellSpanisch;

		private static bool isBeschreibungenErlaubt = false;

		private static bool isKommunikationErlaubt = false;

		/// <summary>
		/// Liste aller Wörter, die der Korrekturleser ignorieren soll.
		/// </summary>
		public static HashSet<string> IgnorierteWörter = new HashSet<string>( );

		/// <summary>
		/// ISO-Code für Deutsch (deu)
		/// </summary>
		public const string ISOdeu = "ger";

		/// <summary>
		/// ISO-Code für Englisch (eng)
		/// </summary>
		public const string ISOeng = "eng";

		/// <summary>
		/// ISO-Code für Französisch (fra)
		/// </summary>
		public const string ISOfra = "fre";

		/// <summary>
		/// ISO-Code für Spanisch (spa)
		/// </summary>
		public const string ISOspa = "spa";

		static readonly string WörterbücherPfad;

		static Rechtschreibung()
		{
			AppDomain.CurrentDomain.DomainUnload+=RessourcenFreigeben;

			// The dictionaries are expected in an "NHunspell" subfolder of the application
			// directory, with one subfolder per language.
			WörterbücherPfad=AppDomain.CurrentDomain.BaseDirectory+@"NHunspell\";

			//Wörter die nicht angezeigt werden sollen, damit bei diesen nicht immer wieder die SpellCheck funktion aufgerufen wird/darauf läuft.
			IgnoriereWörter( "+", "-", "*", "/", "•", "?", "€", "%", "&", "–" );
		}

		#region MainMethod

		public static Hunspell HunspellDeutsch
		{
			get { return Rechtschreibung.GetThreadHunspell( ISOdeu ); }
		}

		public static Hunspell HunspellEnglisch
		{
			get { return Rechtschreibung.GetThreadHunspell( ISOeng ); }
		}

		public static Hunspell HunspellFranzösisch
		{
			get { return Rechtschreibung.GetThreadHunspell( ISOfra ); }
		}

		public static Hunspell HunspellSpanisch
		{
			get { return Rechtschreibung.GetThreadHunspell( ISOspa ); }
		}


		private static bool isÜberUnsupportedSpracheInformatiert;

		/// <summary>
		/// Gibt an oder legt fest, ob die Rechtschreibung für Beschreibungen erlaubt ist.
		/// </summary>
		public static bool FürBeschreibungenAllowed
		{
			get { return isBeschreibungenErlaubt; }
			set { isBeschreibungenErlaubt=value; }
		}

		/// <summary>
		/// Gibt an oder legt fest, ob die Rechtschreibung für Kommunikation erlaubt ist.
		/// </summary>
		public static bool FürKommunikationAllowed
		{
			get { return isKommunikationErlaubt; }
			set { isKommunikationErlaubt=value; }
		}

		private static Hunspell GetHunspell()
		{
			return GetThreadHunspell( User.Current.Sprache.IsoCode.Code );
		}

		private static Hunspell GetThreadHunspell(string ISOcode)
		{
			switch( ISOcode )
			{
			case ISOdeu: return threadHunspellDeutsch ?? ( threadHunspellDeutsch=new Hunspell( WörterbücherPfad+@"Deutsch\de_DE_frami.aff", WörterbücherPfad+@"Deutsch\de_DE_frami.dic" ) );
			case ISOeng: return threadHunspellEnglisch ?? ( threadHunspellEnglisch=new Hunspell( WörterbücherPfad+@"Englisch\en_US.aff", WörterbücherPfad+@"Englisch\en_US.dic" ) );
			case ISOfra: return threadHunspellFranzösisch ?? ( threadHunspellFranzösisch=new Hunspell( WörterbücherPfad+@"Französisch\fr_FR.aff", WörterbücherPfad+@"Französisch\fr_FR.dic" ) );
			case ISOspa: return threadHunspellSpanisch ?? ( threadHunspellSpanisch=new Hunspell( WörterbücherPfad+@"Spanisch\es_ES.aff", WörterbücherPfad+@"Spanisch\es_ES.dic" ) );
			// An unsupported language returns null. Callers treat that as "no checking": words
			// count as correct and there are no suggestions.
			default: return null;
			}
		}

		public static List<string> GetVorschläge(string Wort)
		{
			Hunspell h = GetThreadHunspell( User.Current.Sprache.IsoCode.Code );
			if( h == null )
			{
				// The message about an unsupported language is shown only once per process, not on
				// every request.
				if( !isÜberUnsupportedSpracheInformatiert )
				{
					VerweisManager.SendeNachricht( Sprachtools.Translate( "Ihre ausgewählte Sprache wird nicht von der Rechtschreibkontrolle unterstützt." ), Sprachtools.Translate( "Information" ), null, null, null, MessageOutput.MessageBox );
					isÜberUnsupportedSpracheInformatiert=true;
				}
				return new List<string>();
			}

			return h.Suggest( Wort );
		}

		/// <summary>
		/// Fügt der Liste <see cref="IgnorierteWörter"/> alle angegebenen Wörter hinzu.
		/// </summary>
		public static void IgnoriereWörter(params string[] wörter)
		{
			foreach( string s in wörter )
			{
				// HashSet.Add already ignores duplicates, so this check only avoids a second
				// lookup.
				lock( Rechtschreibung.IgnorierteWörter )
				{
					if( !Rechtschreibung.IgnorierteWörter.Contains( s ) )
						Rechtschreibung.IgnorierteWörter.Add( s );
				}
			}
		}

		private static bool IstIgnoriert(string wort)
		{
			lock( IgnorierteWörter )
				return IgnorierteWörter.Contains( wort );
		}

		private static void RessourcenFreigeben(object sender, EventArgs e)
		{
			threadHunspellDeutsch?.Dispose();
			threadHunspellEnglisch?.Dispose();
			threadHunspellFranzösisch?.Dispose();
			threadHunspellSpanisch?.Dispose();
		}

		/// <summary>
		/// Führt eine Rechtschreibprüfung auf ganze Text durch.
		/// </summary>
		/// <param name="Text">Der zu prüfende Text.</param>
		/// <param name="ZweiSprache">Soll eine Überprüfung auf die zweite Sprache des Benutzers erfolgen.</param>
		public static Task<Dictionary<int, string>> SpellCheckText(string Text, bool ZweiSprache = false)
		{
			if( ZweiSprache )
				return SpellCheckTextEmail( Text, User.Current.Sprache.IsoCode.Code );

			else
				return Rechtschreibung.SpellCheckText( Text, User.Current.Sprache.IsoCode.Code, false );
		}
		 
		/// <summary>
		/// Führt eine Rechtschreibprüfung eines Texts durch.
		/// </summary>
		/// <param name="Text">Der zu prüfende Text.</param>
		/// <param name="ISOcode">Die Sprache, mit der der Text geprüft werden soll.</param>
		/// <param name="ZweiSprache">Soll eine Überprüfung auf die zweite Sprache des Benutzers erfolgen.</param>
		public static Task<Dictionary<int, string>> SpellCheckText(string Text, string ISOcode, bool ZweiSprache = false)
		{
			return Task.Run<Dictionary<int, string>>( ( ) =>
				{
					Dictionary<int, string> dFehler = new Dictionary<int, string>();

					// Empty or whitespace-only text yields an empty result without loading a
					// dictionary.
					if( !string.IsNullOrEmpty( Text ) && !Regex.IsMatch( Text, @"^\s+$" ) )
					{
						// Results are keyed by each word's character position in the text, so a
						// repeated misspelled word is reported once per position.
						foreach ( Match m in Regex.Matches( Text, @"\w+" ) )
						{
							string s = m.Value;

							if( IstIgnoriert( StelleWortFrei( s ) ) )
							{ }
							else if ( !SpellCheckWort( StelleWortFrei( s ), ISOcode ) )
							{
								dFehler.Add( m.Index, s );
							}
							else
								Rechtschreibung.IgnoriereWörter( s );
						}
					}

					return dFehler;
				}
			);
		}

		/// <summary>
		/// Führt eine Rechtschreibprüfung eines Texts durch. Zweisprachig.
		/// </summary>
		/// <param name="Text">Der zu prüfende Text.</param>
		/// <param name="ISOcode">Die Sprache, mit der der Text geprüft werden soll.</param>
		public static Task<Dictionary<int, string>> SpellCheckTextEmail(string Text, string ISOcode)
		{
			return Task.Run<Dictionary<int, string>>( ( ) =>  
				{
					Dictionary<int, string> dFehler = new Dictionary<int, string>();

					if( Text != "" || !Regex.IsMatch( Text, @"\s+" ) )
					{
						foreach ( Match m in Regex.Matches( Text, @"\w+" ) )
						{
							string s = m.Value;

							if( IstIgnoriert( StelleWortFrei( s ) ) )
							{ }
							else if( !SpellCheckWort( StelleWortFrei( s ), ISOcode ) && !SpellCheckWort( StelleWortFrei( s ), ISOeng ) )
							{
								if( Regex.IsMatch( s, @"^[a-zA-Z]+$" ) )
									dFehler.Add( m.Index, s );
							}

							else
								Rechtschreibung.IgnoriereWörter( s );
						}
					}

					return dFehler;
				}
			);
		}

		/// <summary>
		/// Prüft ein einzelnes Wort.
		/// </summary>
		public static bool SpellCheckWort(string Wort)
		{
			return Rechtschreibung.SpellCheckWort( Wort, User.Current.Sprache.IsoCode.Code );
		}

		/// <summary>
		/// Prüft ein einzelnes Wort. Spezifisch auf die Sprache bezogen.
		/// </summary>
		public static bool SpellCheckWort(string Wort, string ISOcode)
		{
			Hunspell h = GetThreadHunspell( ISOcode );
			// Without a dictionary for the language, every word is treated as correct.
			if( h == null )
				return true;

			return h.Spell( Wort );
		}

		/// <summary>
		/// Entfernt grammatische Zeichen von Wörtern, um die Rechtschreibung zu gewährleisten.
		/// </summary>
		public static string StelleWortFrei( string Wort )
		{
			// Closing punctuation is stripped from the end and quotes from the start, in this
			// order. For example, "Haus," becomes Haus.
			return Wort.TrimEnd( ',' ).TrimEnd( ':' ).TrimEnd( '?' ).TrimEnd( '!' ).TrimEnd( '.' ).TrimEnd( '"' ).TrimStart( '"' );
		}

		#endregion
	}
}

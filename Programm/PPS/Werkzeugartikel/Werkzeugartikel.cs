using System;
using PPS.Ressourcen.Werkzeug;
using Halt = WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using System.Windows.Forms;

namespace PPS.Werkzeugartikel
{
	/// <summary>
	/// Erlaubt das erzeugen von Werkzeugartikeln als Duplikat von oder unter Werte eines Werkzeuges
	/// </summary>
	public class Werkzeugartikel
	{
		/// <summary>
		/// Erzeugt und speichert einen neuen Basisartikel mit Basisvariante
		/// auf Basis des Werkzeuges das als Paramater übergeben wurde.
		/// </summary>
		/// <param name="Werkzeug">Das WErkzeug aus dem erzeugt werden soll</param>
		/// <returns>Einen gespeicherten Artikel mit Variante</returns>
		public static Halt.Basisartikel BasisArtikelAnlegen(Ressourcen.Werkzeug.Werkzeug Werkzeug)
		{
			/* 
			 * 1. Neuen Artikel anlegen
			 * 2. Grundvariante anlegen und Werkzeugrequisite auf richtiges Werkzeug referenzieren
			 */

			try
			{
				// The article is built for the current user and returned without Save being called
				// here; the caller persists it.
				Halt.Basisartikel BA = new Halt.Basisartikel(WindowsControlLibrary.Benutzerverwaltung.User.Current);
				BA.Matchcode = Werkzeug.MatchCode;
				BA.DefaultVariante.Bezeichnung = Werkzeug.Bezeichnung;
				BA.BruttoNetto = BruttoNetto.Netto;
				BA.DefaultVariante.GültigAb = Werkzeug.GültigVon;
				BA.DefaultVariante.GültigBis = Werkzeug.GültigBis;
				// This links the default variant to the tool; HasWerkzeugVariantenZuO and
				// LoadBasisArtikelByWerkzeug later find the article through this ID.
				BA.DefaultVariante.SaveWerkzeugID(Werkzeug.ID);
				// Unit 32 is a fixed ID in the unit table and is used as given.
				BA.PPSEinheit = EinheitenTabelle.GetEinheitByID(32);
				BA.Version = Werkzeug.Version.ToString();
				BA.Bestandführung = true;
				BA.ArtikelTyp = WaWi.Artikel.Artikelstamm.ArtikelTyp.Werkzeugartikel;
				// Switched off so that creating the article does not in turn write back to the
				// tool it was made from.
				BA.UpdateWerkzeug = false;
				// When numbering produced an article number, the tool takes it over, so the tool
				// and the article share one number.
				if (BA.DefaultVariante.Artikelnummer != "")
					Werkzeug.Nummer = BA.DefaultVariante.Artikelnummer;
				return BA;
            }
			catch (ZephirDuplicateEntryException)
			{
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Zu dieser Nummer existiert bereits ein Datensatz eines Werkzeugartikels!\nBitte wählen Sie eine andere Nummer aus!"));
			}
			catch(Exception)
			{
				throw;
			}
		}//BasisArtikelAnlegen

		/// <summary>
		/// Dupliziert ausgewählte Felder aus dem Werkzeug in dessen Basisartikel.
		/// Dieser muss dem Werkzeug über die Werkzeugrequisite vorher verknuepft sein.
		/// </summary>
		public static void BasisArtikelMitWerkzeugAbgleichen(Halt.Basisartikel BA, Werkzeug Werkzeug)
		{
			BA.DefaultVariante.Bezeichnung = Werkzeug.Bezeichnung;
			BA.Matchcode = Werkzeug.MatchCode;
			// The copy goes from tool to article, the reverse of BasisArtikelAnlegen, so the
			// tool's number overwrites the article number.
			BA.DefaultVariante.Artikelnummer = Werkzeug.Nummer;
			// Switched off before Save so that saving the article does not start a technology
			// update.
			BA.UpdateTechnologie = false;
			BA.Save();
		}//BasisArtikelMitWerkzeugAbgleichen

		/// <summary>
		/// Checkt, ob mit diesem Werkzeug bereits Produktvarianten ueber Wenzeugrequisiten
		/// verknuepft sind
		/// </summary>
		/// <param name="Werkzeug">Das zu checkende Werkzeug</param>
		/// <returns>True wenn Produktvarianten das Werkzeug refenzieren</returns>
		public static bool HasWerkzeugVariantenZuO(Werkzeug Werkzeug)
		{
			if (Werkzeug == null)
				return false;
			// The join only counts variants whose tool still exists in the werkzeug table.
			string SQL = "SELECT COUNT(*) FROM varianten v JOIN werkzeug wz ON v.WerkzeugID = wz.WerkzeugID WHERE v.WerkzeugID = ? ";
			int RUGes = Convert.ToInt32(DbConnection.Current.gettext(SQL, new Parameter("WerkzeugID", Werkzeug.ID)));
			if (RUGes > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Versucht aus einem uebergebenen Werkzeug den von ihm besitzten Basisartikel abzurufen
		/// ueber eine Werkzeugrequisite
		/// </summary>
		/// <param name="Werkzeug">Das Werkzeugobjekt</param>
		/// <returns>Den Basisartikeln von den das Werkzeug referenziert ist</returns>
		public static Halt.Basisartikel LoadBasisArtikelByWerkzeug(Werkzeug Werkzeug)
		{
			if (Werkzeug == null)
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Werkzeug nicht initialisiert!"));
			// This check runs first, so a missing link gives a clear message instead of
			// Variante.Load being called with ID 0.
			if (!HasWerkzeugVariantenZuO(Werkzeug))
				throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Werkzeug wird nicht von einem Basisartikel referenziert!"));
			string SQL = "SELECT v.variantenID FROM varianten v JOIN werkzeug wz ON v.WerkzeugID = wz.WerkzeugID WHERE v.WerkzeugID = ? ";
			// When several variants reference the tool, getScalar returns only one of them, and
			// the order is not defined.
			int VarID = Convert.ToInt32(DbConnection.Current.getScalar(SQL, new Parameter("WerkzeugID", Werkzeug.ID)));
			Halt.Variante Variante = Halt.Variante.Load(VarID);
			return Variante.BasisArtikel;
		}//LoadBasisArtikelByWerkzeug


	}//class Werkzeugartikel
}//namespace PPS.Werkzeugartikel

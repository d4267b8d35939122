/*
 * Defines the fixed set of DMS folders as enum-like static instances. Each one carries an ID, a
 * translated display name, a folder name, an optional document path index and a list of role
 * names. The constructor turns the path index into a document table name through
 * DocPfad.DocTabellenZuordnung, once, while the static fields are initialized. Instance helpers
 * map a folder back to its path index, tell whether it has a record ID, and find the ecoDMS main
 * folder whose ZephirordnerID equals its ID. A static helper finds a folder by ID through the base
 * class.
 */
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;

namespace Daten.Basis.Dms
{
	public class DmsOrdnerEnum : EnumWrapper
	{
		/// <summary>
		/// Role names such as "ZA-Einkauf" linked to the folder; the list may be empty, as it is
		/// for Planung.
		/// </summary>
		public IList<string> Rollen { get; }
		/// <summary>
		/// Key into DocPfad.DocTabellenZuordnung; null for folders without a path index, in which
		/// case DokTabelle stays null.
		/// </summary>
		public int? DokPfadID { get; }
		public string DmsOrdnerName { get; }
		public string DokTabelle { get; }
		/// <summary>
		/// Set only when a positive second path ID is passed; among the folders below, only
		/// Verträge does this.
		/// </summary>
		public string DokTabelleVertragVerkauf { get; }

		/// <summary>
		/// The optional last parameter defaults to 0, and only values above 0 are looked up, so
		/// leaving it out leaves DokTabelleVertragVerkauf null.
		/// </summary>
		private DmsOrdnerEnum(int Val, string Bez, string DmsOrdnerName, int? DokPfadID, IList<string> Rollen, int DokPfadeIDVertragVerkauf = 0)
			: base(Val, Bez)
		{
			this.DmsOrdnerName = DmsOrdnerName;
			this.DokPfadID = DokPfadID;
			this.Rollen = Rollen;
			// Any exception from these lookups is raised while the static fields are being
			// initialized, so it surfaces on first use of the type rather than at a single call
			// site.
			if (DokPfadID.HasValue)
			{
				DokTabelle = DocPfad.DocTabellenZuordnung[DokPfadID.Value];
				// This second lookup sits inside the HasValue branch, so it is skipped when
				// DokPfadID is null even if a positive second ID is given.
				if(DokPfadeIDVertragVerkauf>0)
				{
					DokTabelleVertragVerkauf = DocPfad.DocTabellenZuordnung[DokPfadeIDVertragVerkauf];
				}
			}
		}

		/// <summary>
		/// The first argument is the ID that the ID-based helpers below compare against; the values
		/// do not follow declaration order. Each display name is translated once, at type
		/// initialization, and keeps that text afterwards.
		/// </summary>
		public static readonly DmsOrdnerEnum Aktionen = new DmsOrdnerEnum(0, Sprachtools.Translate("Aktionen"), "Aktionen", DocPfad.IndexAktionen, new List<string>() { "ZA-Verkauf" });
		public static readonly DmsOrdnerEnum Anlagengut = new DmsOrdnerEnum(1, Sprachtools.Translate("Anlagengut"), "Anlagengut", DocPfad.IndexAnlagengut, new List<string>() { "ZA-Rechnungswesen" });
		public static readonly DmsOrdnerEnum Artikel = new DmsOrdnerEnum(3, Sprachtools.Translate("Artikel"), "Artikel", DocPfad.IndexArtikel, new List<string>() { "ZA-Einkauf", "ZA-Verkauf" });
		public static readonly DmsOrdnerEnum Import = new DmsOrdnerEnum(4, Sprachtools.Translate("Import"), "Import", DocPfad.IndexImport, new List<string>() { "ZA-Basis" });
		public static readonly DmsOrdnerEnum Kunde = new DmsOrdnerEnum(6, Sprachtools.Translate("Kunde"), "Kunde", DocPfad.IndexKunde, new List<string>() { "ZA-Verkauf" });
		/// <summary>
		/// The display text comes from "Fremdpersonal", while DmsOrdnerName stays "Leihpersonal".
		/// </summary>
		public static readonly DmsOrdnerEnum Leihpersonal = new DmsOrdnerEnum(7, Sprachtools.Translate("Fremdpersonal"), "Leihpersonal", DocPfad.IndexLeihpersonal, new List<string>() { "ZA-Personal" });
		public static readonly DmsOrdnerEnum Lieferanten = new DmsOrdnerEnum(22, Sprachtools.Translate("Lieferanten"), "Lieferanten", DocPfad.IndexLieferanten, new List<string>() { "ZA-Einkauf" });
		public static readonly DmsOrdnerEnum Mandanten = new DmsOrdnerEnum(8, Sprachtools.Translate("Mandanten"), "Mandanten", DocPfad.IndexMandanten, new List<string>() { "ZA-Basis" });
		public static readonly DmsOrdnerEnum Personal = new DmsOrdnerEnum(9, Sprachtools.Translate("Personal"), "Personal", DocPfad.IndexPersonal, new List<string>() { "ZA-Personal" });
		public static readonly DmsOrdnerEnum Postbuch = new DmsOrdnerEnum(10, Sprachtools.Translate("Postbuch"), "Postbuch", DocPfad.IndexPostbuch, new List<string>() { "ZA-Basis" });
		public static readonly DmsOrdnerEnum PPS_AG = new DmsOrdnerEnum(2, Sprachtools.Translate("Arbeitsgänge"), "PPS_AG", DocPfad.IndexPPS_AG, new List<string>() { "ZA-PPS" });
		public static readonly DmsOrdnerEnum PPS_Fertigung = new DmsOrdnerEnum(5, Sprachtools.Translate("Fertigungsaufträge"), "PPS_Fertigung", DocPfad.IndexPPS_Fertigung, new List<string>() { "ZA-PPS" });
		public static readonly DmsOrdnerEnum PPS_Ressourcen = new DmsOrdnerEnum(11, Sprachtools.Translate("PPS-Ressourcen"), "PPS_Ressourcen", DocPfad.IndexPPS_ressourcen, new List<string>() { "ZA-PPS" });
		/// <summary>
		/// Maschinen and Werkzeuge share IndexPPS_ressourcen with PPS_Ressourcen, so all three get
		/// the same DokTabelle and the same GebeIDAus result; only their IDs tell them apart.
		/// </summary>
		public static readonly DmsOrdnerEnum PPS_Ressourcen_Maschinen = new DmsOrdnerEnum(26, Sprachtools.Translate("PPS-Ressourcen-Maschinen"), "PPS_Ressourcen_Maschinen", DocPfad.IndexPPS_ressourcen, new List<string>() { "ZA-PPS" });
		public static readonly DmsOrdnerEnum PPS_Ressourcen_Werkzeuge = new DmsOrdnerEnum(27, Sprachtools.Translate("PPS-Ressourcen-Werkzeuge"), "PPS_Ressourcen_Werkzeuge", DocPfad.IndexPPS_ressourcen, new List<string>() { "ZA-PPS" });
		public static readonly DmsOrdnerEnum Projekte = new DmsOrdnerEnum(12, Sprachtools.Translate("Projekte"), "Projekte", DocPfad.IndexProjekte, new List<string>() { "ZA-Einkauf", "ZA-Verkauf" });
		public static readonly DmsOrdnerEnum Pruefauftraege = new DmsOrdnerEnum(13, Sprachtools.Translate("Pruefauftraege"), "Pruefauftraege", DocPfad.IndexPruefauftraege, new List<string>() { "ZA-QMS" });
		public static readonly DmsOrdnerEnum Pruefplaene = new DmsOrdnerEnum(14, Sprachtools.Translate("Pruefplaene"), "Pruefplaene", DocPfad.IndexPruefplaene, new List<string>() { "ZA-QMS" });
		public static readonly DmsOrdnerEnum Rechnungswesen = new DmsOrdnerEnum(25, Sprachtools.Translate("Rechnungswesen"), "Rechnungswesen", DocPfad.IndexRechnungswesen, new List<string>() { "ZA-Rechnungswesen" });
		/// <summary>
		/// DmsOrdnerName is "PPS_Technologien", which differs from the field name.
		/// </summary>
		public static readonly DmsOrdnerEnum Technologien = new DmsOrdnerEnum(16, Sprachtools.Translate("Technologien"), "PPS_Technologien", DocPfad.IndexTechnologie, new List<string>() { "ZA-PPS" });
		/// <summary>
		/// The trailing 21 is a second key into DocPfad.DocTabellenZuordnung, used to fill
		/// DokTabelleVertragVerkauf; it is not a folder ID.
		/// </summary>
		public static readonly DmsOrdnerEnum Verträge = new DmsOrdnerEnum(17, Sprachtools.Translate("Verträge"), "Verträge", DocPfad.IndexVerträgeEinkauf, new List<string>() { "ZA-Einkauf" }, 21);
		public static readonly DmsOrdnerEnum Briefe = new DmsOrdnerEnum(23, Sprachtools.Translate("Briefe"), "Briefe", DocPfad.IndexBriefe, new List<string>() { "ZA-Basis" });
		public static readonly DmsOrdnerEnum Fuhrpark = new DmsOrdnerEnum(24, Sprachtools.Translate("Fuhrpark"), "Fuhrpark", DocPfad.IndexFahrzeug, new List<string>() { "ZA-Basis" });

		/// <summary>
		/// Has a path index but an empty role list.
		/// </summary>
		public static readonly DmsOrdnerEnum Planung = new DmsOrdnerEnum(19, Sprachtools.Translate("Planung"), "Planung", DocPfad.IndexPlanung, new List<string>());
		/// <summary>
		/// This folder and later ones passing null get no DokTabelle, and GebeIDAus returns -1 for
		/// them.
		/// </summary>
		public static readonly DmsOrdnerEnum Belege = new DmsOrdnerEnum(20, Sprachtools.Translate("Belege"), "Belege", null, new List<string>() { "ZA-Einkauf", "ZA-Verkauf" });
		public static readonly DmsOrdnerEnum Notizbuch = new DmsOrdnerEnum(21, Sprachtools.Translate("Notizbuch"), "Notizbuch", null, new List<string>() { "ZA-Basis" });
		public static readonly DmsOrdnerEnum Standardbuchung = new DmsOrdnerEnum(15, Sprachtools.Translate("Buchung"), "Buchung", null, new List<string>() { "ZA-Rechnungswesen" });
		public static readonly DmsOrdnerEnum Kalkulation = new DmsOrdnerEnum(28, Sprachtools.Translate("Kalkulation"), "Kalkulation", null, new List<string>() { "ZA-PPS" });
		public static readonly DmsOrdnerEnum Kassenbuchung = new DmsOrdnerEnum(29, Sprachtools.Translate("Kassenbuchung"), "Kassenbuchung", null, new List<string>() { "ZA-Rechnungswesen" });
		public static readonly DmsOrdnerEnum Zahlungsbuchung = new DmsOrdnerEnum(30, Sprachtools.Translate("Zahlungsbuchung"), "Zahlungsbuchung", null, new List<string>() { "ZA-Rechnungswesen" });
		public static readonly DmsOrdnerEnum Inventur = new DmsOrdnerEnum(31, Sprachtools.Translate("Inventur"), "Inventur", null, new List<string>() { "ZA-Einkauf" });
		public static readonly DmsOrdnerEnum Stückliste = new DmsOrdnerEnum(32, Sprachtools.Translate("Stückliste"), "Stückliste", null, new List<string>() { "ZA-Einkauf" });
		/// <summary>
		/// Unlike its neighbours, this folder has a path index, so it gets a DokTabelle and a
		/// GebeIDAus branch.
		/// </summary>
		public static readonly DmsOrdnerEnum Belegeinrichtung = new DmsOrdnerEnum(33, Sprachtools.Translate("Belegeinrichtung"), "Belegeinrichtung", DocPfad.IndexBelegeinrichtung, new List<string>() { "ZA-Einkauf", "ZA-Verkauf" });
		public static readonly DmsOrdnerEnum Ausleihe = new DmsOrdnerEnum(34, Sprachtools.Translate("Ausleihe"), "Ausleihe", null, new List<string>() { "ZA-Management" });
		public static readonly DmsOrdnerEnum Buchungsperiode = new DmsOrdnerEnum(35, Sprachtools.Translate("Buchungsperiode"), "Buchungsperiode", null, new List<string>() { "ZA-Rechnungswesen" });
		public static readonly DmsOrdnerEnum Belegimport = new DmsOrdnerEnum(36, Sprachtools.Translate("Belegimport"), "Belegimport", null, new List<string>() { "ZA-Einkauf", "ZA-Verkauf" });

		/// <summary>
		/// Uses only its argument, not the instance it is called on. For every folder defined
		/// above, the result equals that folder's DokPfadID, or -1 where DokPfadID is null. A new
		/// folder with a path index therefore yields -1 here until a matching branch is added.
		/// </summary>
		public int GebeIDAus(DmsOrdnerEnum Ordner)
		{
			// Returned unchanged when no branch matches, for example for Belege or Notizbuch.
			var val = -1;
			if (Ordner == Aktionen)
			{
				val = DocPfad.IndexAktionen;
			}
			else if (Ordner == Anlagengut)
			{
				val = DocPfad.IndexAnlagengut;
			}
			else if (Ordner == Artikel)
			{
				val = DocPfad.IndexArtikel;
			}
			else if (Ordner == Briefe)
			{
				val = DocPfad.IndexBriefe;
			}
			else if (Ordner == Import)
			{
				val = DocPfad.IndexImport;
			}
			else if (Ordner == Fuhrpark)
			{
				val = DocPfad.IndexFahrzeug;
			}
			else if (Ordner == Kunde)
			{
				val = DocPfad.IndexKunde;
			}
			else if (Ordner == Leihpersonal)
			{
				val = DocPfad.IndexLeihpersonal;
			}
			else if (Ordner == Lieferanten)
			{
				val = DocPfad.IndexLieferanten;
			}
			else if (Ordner == Mandanten)
			{
				val = DocPfad.IndexMandanten;
			}
			else if (Ordner == Personal)
			{
				val = DocPfad.IndexPersonal;
			}
			else if (Ordner == Planung)
			{
				val = DocPfad.IndexPlanung;
			}
			else if (Ordner == Postbuch)
			{
				val = DocPfad.IndexPostbuch;
			}
			else if (Ordner == PPS_AG)
			{
				val = DocPfad.IndexPPS_AG;
			}
			else if (Ordner == PPS_Fertigung)
			{
				val = DocPfad.IndexPPS_Fertigung;
			}
			else if (Ordner == PPS_Ressourcen)
			{
				val = DocPfad.IndexPPS_ressourcen;
			}
			else if (Ordner == PPS_Ressourcen_Maschinen)
			{
				val = DocPfad.IndexPPS_ressourcen;
			}
			else if (Ordner == PPS_Ressourcen_Werkzeuge)
			{
				val = DocPfad.IndexPPS_ressourcen;
			}
			else if (Ordner == Projekte)
			{
				val = DocPfad.IndexProjekte;
			}
			else if (Ordner == Pruefauftraege)
			{
				val = DocPfad.IndexPruefauftraege;
			}
			else if (Ordner == Pruefplaene)
			{
				val = DocPfad.IndexPruefplaene;
			}
			else if (Ordner == Rechnungswesen)
			{
				val = DocPfad.IndexRechnungswesen;
			}
			else if (Ordner == Technologien)
			{
				// Technologien and Verträge return the index they were constructed with.
				val = DocPfad.IndexTechnologie;
			}
			else if (Ordner == Verträge)
			{
				val = DocPfad.IndexVerträgeEinkauf;
			}
			else if(Ordner == Belegeinrichtung)
			{
				val = DocPfad.IndexBelegeinrichtung;
			}
			return val;
		}
		/// <summary>
		/// Compares IDs, so it returns false only for Mandanten and Rechnungswesen; Kunde, for
		/// example, gives true.
		/// </summary>
		public bool HatDatensatzID()
		{
			return ID != Mandanten.ID && ID != Rechnungswesen.ID;
		}
		/// <summary>
		/// SingleOrDefault returns null when no main folder has this ID and throws
		/// InvalidOperationException when more than one does.
		/// </summary>
		public Dms.ecoDMS.Ordner.EcoDmsOrdner LadeDmsOrdnerDatenbank()
		{
			var k = Dms.ecoDMS.Ordner.EcoDmsOrdnerStruktur.HauptordnerListe.Values.SingleOrDefault(o => o.ZephirordnerID == ID);
			return k;
		}

		/// <summary>
		/// The "as" cast yields null if the base lookup returns null or an object that is not a
		/// DmsOrdnerEnum.
		/// </summary>
		public static DmsOrdnerEnum LadeDmsOrdner(int DmsOrdnerID)
		{
			var ordner = GetByID(typeof(DmsOrdnerEnum), DmsOrdnerID) as DmsOrdnerEnum;
			return ordner;
		}
	}
}

/*
 * Membership tests that decide which commission conditions and groups apply to an article, cost
 * centre, bill of materials or customer. Small predicates compare a number or code against from–to
 * ranges, or resolve categories through the lft/rgt nesting of the Kategorien table (root 1 in
 * Warengruppe_in_Warengruppe, root 2 in the customer-group methods). Range-versus-group tests
 * query every item in the range and call the single-item predicate per row until one matches. The
 * Test_* methods load the Vertreterkonditionen rows of active agents for the relevant condition
 * kinds, delete each row the item does not fit, and return the table with the matching conditions
 * left. Every query goes through the connection taken from the user in the constructor.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.KategorienControls;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
public class Provision_Hilfsmethoden
	{
		private User user;
		/// <summary>
		/// Connection shared by every query in this class, taken from the user at construction.
		/// </summary>
		private DbConnection dbConn;

		public Provision_Hilfsmethoden(User User)
		{
			user = User;
			dbConn = User.Datenbankverbindung;
		}

		//Test ob Nummer (Artikelnr) in Artikelbereich
		public bool Artikel_in_Artikelbereich(string Von, string Bis, string Stringnummer)
		{
			// Inclusive on both ends, but ordered by culture-sensitive string comparison, not
			// numerically. With Von "100" and Bis "200", Nummer "1500" is accepted because it
			// sorts between them. Von and Bis must not be null, or CompareTo is called on null.
			if ((Von.CompareTo(Stringnummer) <= 0) && (Bis.CompareTo(Stringnummer) >= 0))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		//Test ob Artikelnr in angegebener WarGr
		public bool Artikel_in_Warengruppe(int WarGrID, string Artikelnummer)
		{
			try
			{
				// For an unknown number, Load throws ZephirRecordNotFoundException, which the
				// catch turns into false. Membership is judged on the base article's category
				// list, not on the variant.
				Variante artikel = Variante.Load(Artikelnummer);
				foreach (Kategorie warengruppe in artikel.BasisArtikel.KategorienListe.Items)
				{
					if (warengruppe.ID == WarGrID)
					{
						return true;
					}
				}
				return false;
			}
			catch (ZephirRecordNotFoundException)
			{
				return false;
			}
		}

		//Testen ob Artikelbereich in Artikelbereich (Überschneidung)
		public bool Artikelbereich_in_Artikelbereich(string Von1, string Bis1, string Von2, string Bis2)
		{
			// Reading CompareTo -1 as "before" and 1 as "after", range 1 counts as overlapping
			// unless both its ends sort before Von2 or both sort after Bis2. Example:
			// "A100"–"A200" against "A150"–"A300" gives true, while "A010"–"A050" against the same
			// range gives false.
			if (((Von1.CompareTo(Von2) != -1) || (Bis1.CompareTo(Von2) != -1))
					&& ((Von1.CompareTo(Bis2) != 1) || (Bis1.CompareTo(Bis2) != 1)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		//Testen ob Artikelbereich in Warengruppe
		public bool Artikelbereich_in_Warengruppe(string Von, string Bis, int WaGrID)
		{
			string ANr = "aArtikelnummer ";
			// Quotes in Von and Bis are doubled and null becomes an empty string, so the bounds
			// are string literals ordered by the database, not by C# CompareTo. The trailing space
			// in ANr only matters inside the SQL, and GetString names the column without it.
			ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT " + ANr +
				                                                " FROM varianten WHERE " + ANr + " >= '" + (Von ?? "").Replace("'", "''") + "' " +
				                                                "AND " + ANr + " <= '" + (Bis ?? "").Replace("'", "''") + "'");
			// Each variant in the range is loaded separately through Artikel_in_Warengruppe, and
			// the walk stops at the first hit. An empty range gives false.
			while (!zdt.EOF)
			{
				if (Artikel_in_Warengruppe(WaGrID, zdt.GetString("aArtikelnummer")))
				{
					return true;
				}
				zdt.Next();
			}
			return false;
		}

		//Test ob Kunde in angegebener KundenGr
		public bool Kunde_in_Kundengruppe(int KuGrID, int kundenID)
		{
			// The group's Left and Right bounds drive the subcategory query below.
			Kategorie kundengruppe = new Kategorie(KuGrID);

			//Prüfen ob KundenGr Unterkategrien hat
			String KategorienID = "KategorienID ";
			// Nested-set lookup: descendants have lft and rgt strictly inside the group's bounds,
			// and root = 2 with lieferantID IS NULL narrows the search to that tree. The group's
			// own ID is appended next, so a direct assignment also matches.
			IList unterKundengruppen = dbConn.Datenbankverbindung.getSingleColumn("SELECT " + KategorienID +
			                                                                      " FROM Kategorien" +
			                                                                      " WHERE lft > " + kundengruppe.Left + " AND rgt < " + kundengruppe.Right +
			                                                                      " AND lieferantID IS NULL" +
			                                                                      " AND root = 2", null);
			unterKundengruppen.Add(kundengruppe.ID.ToString());
			// These are the categories assigned to the customer. The nested loops compare with
			// ToString on both sides, so string and numeric items match alike. Example: group 5
			// with child 7 and a customer assigned to 7 gives true.
			IList list = dbConn.getSingleColumn("SELECT " + KategorienID + " FROM Kundenkategorienzuordnung " +
			                                    "WHERE KundenID = " + kundenID + "");
			for (int i = 0; i < unterKundengruppen.Count; i++)
			{
				for (int j = 0; j < list.Count; j++)
				{
					if (unterKundengruppen[i].ToString() == list[j].ToString())
					{
						return true;
					}
				}
			}
			return false;
		}

		//Test ob Kunde in angegebenem Verkaufsgebiet
		public bool Kunde_in_Verkaufsgebiet(int VerKaGebID, int KundenID)
		{
			String verkaufsgebietID = "VerkaufsgebietID";
			// A null result converts to 0 through Convert.ToInt32, so a customer without a sales
			// area, or an unknown KundenID, matches only VerKaGebID 0.
			if (Convert.ToInt32(dbConn.gettext("SELECT " + verkaufsgebietID + " FROM kunden " +
			                                   "WHERE kundenID = " + KundenID, null)) == VerKaGebID)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		//Testen ob Kundenbereich in Kundengruppe
		public bool Kundenbereich_in_Kundengruppe(string KundenID1, string KundenID2, int KuGrID)
		{
			// The two arguments are customer numbers (the Nummer column), parsed with long.Parse,
			// which throws on non-numeric text. BETWEEN includes both ends, and each customer
			// found is checked with a full Kunde_in_Kundengruppe call until one matches.
			ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT KundenID FROM kunden " +
														"WHERE Nummer BETWEEN " + long.Parse(KundenID1) + " AND " + long.Parse(KundenID2));
			while (!zdt.EOF)
			{
				if (Kunde_in_Kundengruppe(KuGrID, zdt.GetInt32("KundenID")))
				{
					return true;
				}
				zdt.Next();
			}
			return false;
		}

		//Testen ob Kundenbereich in VerkaufsgebietID
		public bool Kundenbereich_in_Verkaufsgebiet(string KundenID1, string KundenID2, int VerKaGebID)
		{
			// This is the same range walk as Kundenbereich_in_Kundengruppe, with the bounds
			// written as >= and <=, but it checks each customer's sales area.
			ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT KundenID FROM Kunden " +
				                                                "WHERE Nummer >= " + long.Parse(KundenID1) + " AND Nummer <= " + long.Parse(KundenID2));
			while (!zdt.EOF)
			{
				if (Kunde_in_Verkaufsgebiet(VerKaGebID, zdt.GetInt32("KundenID")))
				{
					return true;
				}
				zdt.Next();
			}
			return false;
		}

		//Testen ob Kundengruppe in Kundengruppe
		public bool Kundengruppe_in_Kundengruppe(int KuGrID1, int KuGrID2)
		{
			// KuGrID2 is the outer group whose subtree is loaded. The result is true when KuGrID1
			// is KuGrID2 itself or any group nested below it in root 2.
			Kategorie k1 = new Kategorie(KuGrID2);

			//Zuordnungsliste für Unterkundengruppen
			string KategorienID = "KategorienID";
			IList list = dbConn.getSingleColumn("SELECT " + KategorienID + " FROM Kategorien " +
																"WHERE lft > " + k1.Left.ToString() + " AND rgt < " + k1.Right.ToString() + " " +
																"AND lieferantID IS NULL AND root = 2");
			// KuGrID2 is added as an int, while the query rows may be another type, so the
			// comparison uses ToString on both sides.
			list.Add(KuGrID2);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].ToString() == KuGrID1.ToString())
				{
					return true;
				}
			}
			return false;
		}

		//Artikelnummer prüfen, in welche VKBereiche reingehört, Artikel ist Component
		public ZephirDataTable Test_Artikel_in_welchen_Artikelbereich_Warengruppe(string Artikelnummer)
		{
			// Only conditions of the article and goods-group kinds that belong to active agents
			// are loaded. A row is kept when its ObjektvonID names a goods group containing the
			// article, or when the article falls into its aObjektVon–aObjektBis text range.
			ZephirDataTable vkonditions = new ZephirDataTable(dbConn,
				"SELECT vk.vertreterID,vk.vertreterKonditionID, vk.ObjektvonID, vk.aObjektVon, vk.aObjektBis, vk.eVerknuepfung FROM " +
				"Vertreterkonditionen vk " +
				"JOIN Vertreter v ON vk.VertreterID = v.VertreterID " +
				"WHERE (eArt = " + KonditionenTyp.Artikel.ID + " OR " +
				" eArt = " + KonditionenTyp.Warengruppe.ID + ")" +
				AktivRestriktion());
			while (!vkonditions.EOF)
			{
				if (((vkonditions.GetNullsafeInt("ObjektvonID", 0)) != 0 &&
					  Artikel_in_Warengruppe(vkonditions.GetInt32("ObjektvonID"), Artikelnummer))
					|| (Artikel_in_Artikelbereich(vkonditions.GetString("aObjektVon"), vkonditions.GetString("aObjektBis"), Artikelnummer)))
				{
					vkonditions.Next();
					continue;
				}
				else
				{
					// There is no Next here. The loop relies on Delete moving the walk past this
					// row; without that the loop would not end.
					vkonditions.CurrentDataRow.Delete();
				}
			}
			return vkonditions;
		}

		//Kostenstellennr prüfen, in welche KstBereiche reingehört
		public ZephirDataTable Test_Kst_in_welchen_KstBereich(string Kstnummer, KonditionenTyp Typ)
		{
			// The condition kind comes from the caller. The cost-centre number is matched
			// numerically and inclusively through Nummer_in_Nummerbereich, so non-numeric bounds
			// or a non-numeric Kstnummer throw FormatException.
			ZephirDataTable vkonditions = new ZephirDataTable(dbConn,
				"SELECT vk.vertreterID,vk.vertreterKonditionID, vk.ObjektvonID, vk.aObjektVon, vk.aObjektBis, vk.eVerknuepfung FROM " +
				"Vertreterkonditionen vk " +
				"JOIN Vertreter v ON vk.VertreterID = v.VertreterID " +
				"WHERE (eArt = " + Typ.ID +
				")" + AktivRestriktion());
			while (!vkonditions.EOF)
			{
				if (Nummer_in_Nummerbereich(vkonditions.GetString("aObjektVon"), vkonditions.GetString("aObjektBis"), Kstnummer))
				{
					vkonditions.Next();
					continue;
				}
				else
				{
					vkonditions.CurrentDataRow.Delete();
				}
			}
			return vkonditions;
		}

		//Stücklisteid prüfen, in welche Stkl Zuordnung gehört
		public ZephirDataTable Test_Stückliste_in_welche_Stückliste(int StklstID)
		{
			ZephirDataTable vkonditions = new ZephirDataTable(dbConn,
				"SELECT vk.vertreterID, vk.vertreterKonditionID, vk.ObjektvonID, vk.aObjektVon, vk.aObjektBis, vk.eVerknuepfung FROM " +
				"Vertreterkonditionen vk " +
				"JOIN Vertreter v ON vk.VertreterID = v.VertreterID " +
				"WHERE (eArt = " + KonditionenTyp.Stückliste.ID.ToString() +
				")" + AktivRestriktion());

			while (!vkonditions.EOF)
			{
				// A row is kept only when its ObjektvonID equals StklstID. A StklstID of 0, or a
				// row without ObjektvonID, is always dropped, so passing 0 empties the result.
				if (((vkonditions.GetNullsafeInt("ObjektvonID", 0)) != 0) &&
					  (StklstID != 0) &&
					  ((StklstID) == (vkonditions.GetNullsafeInt("ObjektvonID", 0))))
				{
					vkonditions.Next();
					continue;
				}
				else
				{
					vkonditions.CurrentDataRow.Delete();
				}
			}
			return vkonditions;
		}

		//Kundennr prüfen, in welchen Kundenberich (nach Kundennr, Kundenkategorie und Verkaufsgebiet)
		public ZephirDataTable Test_Kunde_in_welchen_Kundenbereich(string Kundennummer,int KundenID)
		{
			ZephirDataTable vkonditions = new ZephirDataTable(dbConn,
				"SELECT vk.vertreterID,vk.vertreterKonditionID,vk.ObjektvonID,vk.aObjektVon,vk.aObjektBis,vk.eVerknuepfung,vk.eArt FROM " +
				"Vertreterkonditionen vk " +
				"JOIN Vertreter v ON vk.VertreterID = v.VertreterID " +
				"WHERE (eArt = " + KonditionenTyp.Kunde.ID + " " +
				"OR eArt = " + KonditionenTyp.Kundengruppe.ID + " " +
				"OR eArt = " + KonditionenTyp.Verkaufsgebiet.ID + ")" +
				AktivRestriktion());
			while (!vkonditions.EOF)
			{
				// A null ObjektvonID reads as 0, which rules out the group and sales-area cases
				// below. Customer rows are matched by number range instead, using eArt to choose
				// the case.
				int Objektvon_ID = vkonditions.GetNullsafeInt("ObjektvonID", 0);
				KonditionenTyp typ = KonditionenTyp.GetByID(vkonditions.GetInt32("eArt"));
				//1. Kunde / 2. gesetzt (ID) und kunde in kugruppe mit id / 3. gesetzt (ID) und kunde in Verkaufsgebiet
				if ((typ == KonditionenTyp.Kunde && Nummer_in_Nummerbereich(vkonditions.GetString("aObjektvon"), vkonditions.GetString("aObjektbis"), Kundennummer)) ||
					 (Objektvon_ID != 0 && ((typ == KonditionenTyp.Kundengruppe && Kunde_in_Kundengruppe(Objektvon_ID, KundenID)) ||
					                       (typ == KonditionenTyp.Verkaufsgebiet && Kunde_in_Verkaufsgebiet(Objektvon_ID, KundenID)))))
				{
					//gehört rein, alles ok
					vkonditions.Next();
				}
				else
				{
					vkonditions.CurrentDataRow.Delete();
				}
			}  
			return vkonditions;
		}

		//Testen ob Warengruppe in Warengruppe
		public bool Warengruppe_in_Warengruppe(int WarGrID1, int WarGrID2)
		{
			// Mirrors Kundengruppe_in_Kundengruppe on root = 1: true when WarGrID1 is WarGrID2 or
			// any category nested inside it. Example: WarGrID2 at lft 10 / rgt 20 and WarGrID1 at
			// lft 12 / rgt 13 gives true.
			Kategorie k2 = new Kategorie(WarGrID2);
			
			//Lösen nach Unterwarengrupen
			string KategorienID = "KategorienID";
			IList list = dbConn.getSingleColumn("select " + KategorienID + " from Kategorien where lft > " + k2.Left + " and rgt < " + k2.Right + " and lieferantID is null and root = 1");
			list.Add(WarGrID2);
			
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].ToString() == WarGrID1.ToString())
				{
					return true;
				}
			}
			return false;
		}
		
		//Filter-Methoden
		
		//Nicht anzeigen, wenn nicht ist aktiv
		private static string AktivRestriktion()
		{
			// The calling query must join Vertreter under the alias v, and because the string
			// starts with AND it has to follow an existing WHERE clause.
			return " AND v.bAktiv = 1";
		}
		
		//Test ob Nummer in angegeben von bis Bereich
		public static bool Nummer_in_Nummerbereich(string Von, string Bis, string Nummer)
		{
			// Inclusive numeric test: Von "10", Bis "20" and Nummer "20" give true.
			// Convert.ToInt32 turns null into 0, throws FormatException on non-numeric text, and
			// throws OverflowException beyond Int32.
			if ((Convert.ToInt32(Nummer) >= Convert.ToInt32(Von))
					  && (Convert.ToInt32(Nummer) <= Convert.ToInt32(Bis)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		//Testen ob Nummerbereich in Nummerbereich
		public static bool Nummerbereich_in_Nummerbereich(string Von1, string Bis1, string Von2, string Bis2)
		{
			// Returns false only when range 1 lies wholly below Von2 or wholly above Bis2, so
			// touching ends count as overlap. Example: 1–5 against 10–20 gives false, while 5–10
			// against 10–20 gives true.
			if (((Convert.ToInt32(Von1) < Convert.ToInt32(Von2))
					&& (Convert.ToInt32(Bis1) < Convert.ToInt32(Von2)))
					|| ((Convert.ToInt32(Von1) > Convert.ToInt32(Bis2)) && (Convert.ToInt32(Bis1) > Convert.ToInt32(Bis2))))
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}

/*
 * Builds and shows modal print previews for inventory documents: a difference list drawn from a
 * DataSet the caller supplies, a transfer voucher whose form variant is picked from three display
 * flags, and a counting list whose rows are built here from the count list's positions. Each
 * public method gathers named FormParam values in an ArrayList and hands them, and any DataSet, to
 * a PreviewForm. The form is shown with ShowDialog inside a using block, so the call blocks until
 * the preview closes and the form is then disposed. GetOrder is used only by ZähllisteDrucken, to
 * turn a sort caption into a DataView sort expression.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using FormularModul;

using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Misc;

using PersonalModul;

namespace WaWi.Artikel.Inventur
{
	//-------------------------------------------------------------
	// Klasse: Inventurdruck
	//-------------------------------------------------------------
	public class Inventurdruck
	{
		//.........................................................
		public static void DifferenzlisteDrucken(User User, DataSet DS, bool NulldifferenzenAusblenden, 
			bool Chargennummeranzeige, bool Seriennummeranzeige, bool Zeichnungsnummeranzeige)
		{
			// The capacity of 1 is only a starting size; the list grows to hold the four flags
			// added below.
			ArrayList AL = new ArrayList(1);

			AL.Add(new FormParam("NulldifferenzAusblenden", NulldifferenzenAusblenden));
			AL.Add(new FormParam("chargennummeranzeige", Chargennummeranzeige));
			AL.Add(new FormParam("serienummeranzeige", Seriennummeranzeige));
			AL.Add(new FormParam("zeichnungsnummeranzeige", Zeichnungsnummeranzeige));

			// The caller's DataSet goes to the form unchanged as its data source, and the four
			// display flags travel only as parameters.
			using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul, 
					   Formularmasken.Maske.Differenzliste, Formularmasken.SubMaske.Differenzliste_DifferenzListe, 0, AL, null, -1, DS))
			{
				pf.ShowDialog();
			}
		}
		//.........................................................
		private static string GetOrder(string Sorting)
		{
			// Lowercasing makes every keyword test case-insensitive, and "desc" anywhere in the
			// text switches every returned column to descending, e.g. "Artikelbezeichnung 2 DESC"
			// gives "artbez2 DESC".
			string Help = Sorting.ToLower();
			string OrderBy = (Help.IndexOf("desc") == -1 ? " ASC" : " DESC");
			// The tests match substrings, so their order matters: "artbez2" is tested before
			// "artbez" because "artbez2" contains "artbez", and a caption such as "Lagerbereich"
			// reaches the "lager" branch rather than the final fallback.
			if (Help.IndexOf("artnr") != -1 || Help.IndexOf("art.-nr.") != -1)
			{
				return "artnr" + OrderBy;
			}
			else if (Help.IndexOf("artbez2") != -1 || Help.IndexOf("artikelbezeichnung 2") != -1)
			{
				return "artbez2" + OrderBy;
			}
			else if (Help.IndexOf("artbez") != -1 || Help.IndexOf("artikelbezeichnung") != -1)
			{
				return "artbez" + OrderBy;
			}
			else if (Help.IndexOf("seriennummer") != -1)
			{
				return "seriennummer" + OrderBy;
			}
			else if (Help.IndexOf("chargennummer") != -1)
			{
				return "chargennummer" + OrderBy;
			}
			else if (Help.IndexOf("zeichnungsnummer") != -1)
			{
				return "zeichnungsnummer" + OrderBy;
			}
			else if (Help.IndexOf("sollmenge") != -1 || Help.IndexOf("sollbestand") != -1)
			{
				return "sollmenge" + OrderBy;
			}
			else if (Help.IndexOf("einheit") != -1)
			{
				return "einheit" + OrderBy;
			}
			else if (Help.IndexOf("lager") != -1)
			{
				// A location sort uses three keys in the same direction, e.g. "Lager desc" gives
				// "lagerort DESC,lagerbereich DESC,lagerplatznummer DESC".
				return "lagerort" + OrderBy + ",lagerbereich" + OrderBy + ",lagerplatznummer" + OrderBy;
			}
			// Text matching no keyword, e.g. "Menge", falls back to sorting by lagerbereich; every
			// returned name is a column of the table built in ZähllisteDrucken.
			return "lagerbereich" + OrderBy;
		}
		//.........................................................
		public static void UmlagerungsBelegDrucken(User User, int InventurID,
			UmlagerungsBeleg Beleg, bool Charge, bool Serie, bool Zeichnung)
		{
			ArrayList AL = new ArrayList(3);

			AL.Add(new FormParam("InventurID", InventurID));

			AL.Add(new FormParam("AusgangsLagerID", Beleg.AusgangslagerID));
			AL.Add(new FormParam("ZielLagerID", Beleg.ZiellagerID));
			// Both storage places are looked up by ID so the voucher can show readable numbers and
			// names instead of IDs.
			LagerPlatz AusgangLP = LagerManager.GetLagerPlatz(Beleg.AusgangslagerplatzID);
			LagerPlatz ZielLP = LagerManager.GetLagerPlatz(Beleg.ZiellagerplatzID);
			string AusgangLagernummer = "";
			string ZielLagernummer = "";
			string AusgangLagerbez = "";
			string ZielLagerbez = "";
			// The text has three levels of detail: a real place combines store, area and place; a
			// default place with a real area combines store and area; otherwise only the store is
			// shown. With store "01", area "A" and place 3 the number becomes "01 " + separator +
			// " A " + separator + "3".
			if (!AusgangLP.IsDefault)
			{
				AusgangLagernummer = AusgangLP.Lager.Nummer + " " + Lager.Separator + " " +
					AusgangLP.LagerBereich.Nummer + " " + Lager.Separator + AusgangLP.Nummer.ToString();
				AusgangLagerbez = AusgangLP.Lager.Bezeichnung + " " + Lager.Separator + " " +
					AusgangLP.LagerBereich.Bezeichnung + " " + Lager.Separator + AusgangLP.Bezeichnung;
			}
			else 			
			{
				if (!AusgangLP.LagerBereich.IsDefault)
				{
					AusgangLagernummer = AusgangLP.Lager.Nummer + " " + Lager.Separator + " " +
						AusgangLP.LagerBereich.Nummer;
					AusgangLagerbez = AusgangLP.Lager.Bezeichnung + " " + Lager.Separator + " " +
						AusgangLP.LagerBereich.Bezeichnung;
				}
				else 
				{
					AusgangLagernummer = AusgangLP.Lager.Nummer;
					AusgangLagerbez = AusgangLP.Lager.Bezeichnung;
				}
			}
			// The target place uses the same three-level rule as the source place.
			if (!ZielLP.IsDefault)
			{
				ZielLagernummer = ZielLP.Lager.Nummer + " " + Lager.Separator + " " +
					ZielLP.LagerBereich.Nummer + " " + Lager.Separator + ZielLP.Nummer.ToString();
				ZielLagerbez = ZielLP.Lager.Bezeichnung + " " + Lager.Separator + " " +
					ZielLP.LagerBereich.Bezeichnung + " " + Lager.Separator + ZielLP.Bezeichnung;
			}
			else 			
			{
				if (!ZielLP.LagerBereich.IsDefault)
				{
					ZielLagernummer = ZielLP.Lager.Nummer + " " + Lager.Separator + " " +
						ZielLP.LagerBereich.Nummer;
					ZielLagerbez = ZielLP.Lager.Bezeichnung + " " + Lager.Separator + " " +
						ZielLP.LagerBereich.Bezeichnung;
				}
				else
				{
					ZielLagernummer = ZielLP.Lager.Nummer;
					ZielLagerbez = ZielLP.Lager.Bezeichnung;
				}
			}
			AL.Add(new FormParam("ALagernummer", AusgangLagernummer));
			AL.Add(new FormParam("ZLagernummer", ZielLagernummer));
			AL.Add(new FormParam("ALager", AusgangLagerbez));
			AL.Add(new FormParam("ZLager", ZielLagerbez));
			// Both drawing numbers come from the first article position only, so Artikelpositionen
			// needs at least one entry or the indexer throws here.
			AL.Add(new FormParam("Zeichnungsnummer", Beleg.Artikelpositionen[0].Zeichnungsnummer));
			AL.Add(new FormParam("ZeichnungsnummerStamm", Beleg.Artikelpositionen[0].Zeichnungsnummerstamm));
			AL.Add(new FormParam("chargennummeranzeige", Charge));
			AL.Add(new FormParam("seriennummeranzeige", Serie));
			AL.Add(new FormParam("zeichnungsnummeranzeige", Zeichnung));
			// The three flags pick one of eight submasks: serial+drawing+batch gives 7,
			// serial+drawing gives 6, serial+batch gives 2, serial alone gives 3, drawing+batch
			// gives 5, drawing alone gives 4, batch alone gives 1, and no flag gives the plain
			// Umlagerungsbeleg_Druckbeleg; the flags are also passed as parameters.
			if (Serie)
			{
				if (Zeichnung)
				{
					if (Charge)
					{
						// This constructor takes the parameter list as its last argument and no
						// DataSet, unlike the calls for the difference and counting lists.
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_7, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
					else
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_6, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
				}
				else
				{
					if (Charge)
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_2, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
					else
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_3, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
				}// Serie, aber keine Zeichung
			}
			else
			{
				if (Zeichnung)
				{
					if (Charge)
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_5, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
					else
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_4, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
				}
				else
				{
					if (Charge)
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg_1, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
					else
					{
						using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
								   Formularmasken.Maske.Umlagerungsbeleg, Formularmasken.SubMaske.Umlagerungsbeleg_Druckbeleg, 0, null, -1, 0, false, true, AL))
						{
							pf.ShowDialog();
						}
					}
				}
			}// Nicht Serie
		}
		//.........................................................
		public static void ZähllisteDrucken(IWin32Window IW, User User, Zählliste ZL,
			bool Sollwertdruck, bool Chargennummeranzeige, bool Seriennummeranzeige,
			bool Zeichnungsnummeranzeige, bool WertDruck, string Sorting)
		{
			DatabaseLibrary.DbConnection DBConnection = DatabaseLibrary.DbConnection.Current;

			// The column names below are the ones GetOrder returns, so renaming a column requires
			// changing the matching sort expression too.
			DataSet DS = new DataSet("zaehlliste");
			DataTable DT = new DataTable("zaehlliste");
			
			DT.Columns.Add("lfdnr", typeof(int));
			DT.Columns.Add("artnr", typeof(string));
			DT.Columns.Add("artbez", typeof(string));
			DT.Columns.Add("artbez2", typeof(string));
			DT.Columns.Add("einzelwert", typeof(decimal));
			DT.Columns.Add("herstellernummer", typeof(string));
			DT.Columns.Add("gesamtwert", typeof(decimal));
			DT.Columns.Add("chargennummer", typeof(string));
			DT.Columns.Add("seriennummer", typeof(string));
			DT.Columns.Add("zeichnungsnummer", typeof(string));
			DT.Columns.Add("ZeichnungsnummerStamm", typeof(string));
			DT.Columns.Add("lagerort", typeof(string));
			DT.Columns.Add("lagerbereich", typeof(string));
			DT.Columns.Add("lagerplatznummer", typeof(int));
			DT.Columns.Add("sollmenge", typeof(decimal));
			DT.Columns.Add("einheit", typeof(string));
			DT.Columns.Add("Lagernummer", typeof(string));
			DT.Columns.Add("Lagerbezeichnung", typeof(string));
			DT.Columns.Add("lagerbereichsnummer", typeof(string));
			DT.Columns.Add("lagerbereichsbezeichnung", typeof(string));
			DT.Columns.Add("lagerplatzbezeichnung", typeof(string));
					
			// The running number is set in the original order of ZPositionen, starting at 0, and
			// stays with its row after any sorting below.
			int Lfd = 0; 
			foreach(ZähllistenPositionsTag ZP in ZL.ZPositionen)
			{
				decimal Menge = ZP.Menge;
				// SollWert serves as the unit price for both the single value and the total.
				decimal Preis = ZP.SollWert;
				
				DataRow Zeile = DT.NewRow();
				Zeile["lfdnr"] = Lfd;
				Zeile["artnr"] = ZP.VariantenNummer;
				Zeile["artbez"] = ZP.VarBezeichnung;
				Zeile["artbez2"] = ZP.VarBezeichnung2;
				Zeile["chargennummer"] = ZP.Chargennummer;
				Zeile["seriennummer"] = ZP.Seriennummer;
				Zeile["zeichnungsnummer"] = ZP.Zeichnungsnummer;
				Zeile["ZeichnungsnummerStamm"] = ZP.ZeichnungsnummerArtikel;
				Zeile["herstellernummer"] = ZP.Herstellernummer;
				Zeile["einzelwert"] = Preis;
				// The total is price times quantity divided by the price unit, then rounded with
				// FMath.Round; a price of 12.50 per 100 with quantity 40 gives 12.50 * 40 / 100 =
				// 5.00. A PreisPro of zero makes the decimal division throw.
				Zeile["gesamtwert"] = FMath.Round((Preis * Menge) / ZP.PreisPro);
				// Number and name are joined with a space, so a location sort orders by this
				// combined text rather than by the number alone.
				Zeile["lagerort"] = ZP.LagerNummer + " " + ZP.LagerBezeichnung;
				Zeile["lagerbereich"] = ZP.LagerbereichNummer + " " + ZP.LagerbereichBezeichnung;
				Zeile["sollmenge"] = Menge;
				Zeile["einheit"] = ZP.VKEinheit;
				Zeile["Lagernummer"] = ZP.Lagerplatz.FullNumber;
				Zeile["Lagerbezeichnung"] = ZP.Lagerplatz.FullName;
				Zeile["lagerbereichsnummer"] = ZP.LagerbereichNummer;
				Zeile["lagerbereichsbezeichnung"] = ZP.LagerbereichBezeichnung;
				Zeile["lagerplatznummer"] = ZP.LagerplatzNummer;
				Zeile["lagerplatzbezeichnung"] = ZP.Lagerplatz.FullName;
				DT.Rows.Add(Zeile);
				++Lfd;
			}
			// With no sort text the rows stay in position order; otherwise GetOrder maps the
			// caption to columns and ToTable copies the rows in view order into a new table that
			// replaces DT.
			if (!string.IsNullOrEmpty(Sorting))
			{
				Sorting = GetOrder(Sorting);
				DT.DefaultView.Sort = Sorting;
				DT = DT.DefaultView.ToTable();
			}
			
			// The DataSet gets either the original table or its sorted copy, whichever DT refers
			// to now.
			DS.Tables.Add(DT);

			ArrayList AL = new ArrayList();
			AL.Add(new FormParam("zähllistennummer", ZL.Nummer));
			// The counter's full name is loaded only for a positive ZählerID; otherwise the form
			// shows an empty name.
			AL.Add(new FormParam("bearbeiter", (ZL.ZählerID > 0 ? (new Mitarbeiter(ZL.ZählerID, false, true)).VollName : string.Empty)));								
			// The position count equals the number of entries in ZPositionen, since every position
			// adds exactly one row.
			AL.Add(new FormParam("positionen", DT.Rows.Count));
			// Without a count date the preview shows the current date and time taken from the
			// database connection.
			AL.Add(new FormParam("datum", ZL.Zähldatum == null ? User.Datenbankverbindung.GetDateTime(false) : ZL.Zähldatum.Datum));
			AL.Add(new FormParam("sollwertdruck", Sollwertdruck));
			AL.Add(new FormParam("chargennummeranzeige", Chargennummeranzeige));
			AL.Add(new FormParam("serienummeranzeige", Seriennummeranzeige));
			AL.Add(new FormParam("zeichnungsnummeranzeige", Zeichnungsnummeranzeige));
			// WertDruck picks the value variant of the count list (Zählliste_ZählListe_mP) instead
			// of the plain one; the row table goes to the form inside the DataSet.
			using (PreviewForm pf = new PreviewForm(User, ModulNummer.InventurModul,
					   Formularmasken.Maske.Zählliste, (WertDruck ? Formularmasken.SubMaske.Zählliste_ZählListe_mP : Formularmasken.SubMaske.Zählliste_ZählListe), 0, AL, null, -1, DS))
			{
				pf.ShowDialog();
			}
		}
	}
}

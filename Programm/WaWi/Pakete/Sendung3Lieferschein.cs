/*
 * Represents one delivery note of a shipment as a row of table sendung3ls, read and written
 * through DbConnection.Current. Rows become objects only through Row2Ls, either singly via
 * LadeLieferschein, which looks for an exact match and can create and save one, or grouped per
 * shipment via GetLieferscheine. GetLieferscheine first deletes orphaned notes, meaning notes no
 * sendung3position row refers to. IstEindeutig lists other shipments whose Verladung has the same
 * jahr and that use the same note number. The VDAcode property packs VDAwerk and VDAabladestelle
 * into the single avdacode column and splits it back on load.
 */
using System.Collections.Generic;
using System.Data;

using DatabaseLibrary;

using WaWi.Belege.Interfaces;

using WindowsControlLibrary.Globalization;

namespace WaWi.Pakete
{

  public class Sendung3Lieferschein
  {

    public bool Gedruckt;
    public bool Markiert;

    /// <summary>
    /// Zero means not stored yet. Save inserts a row when id is 0 and keeps the generated key, and
    /// Delete sets it back to 0. Outside this class it can only be read, through ID.
    /// </summary>
    private int id;

    public int SendungID;

    public VDAversandart Versandart = VDAversandart.Kein;

    public string LagerKunde = "";

    public string LieferscheinNr = "";

    public string Ort = "";

    public string PLZ = "";

    public string Postfach = "";

    public string Straße = "";

    public string VDAabladestelle = "";

    public string VDAwerk = "";

    public string ZeichenKunde = "";

    public string Zusatzdaten = "";

    public Sendung3Lieferschein()
    {
    }

    /// <summary>
    /// A number made only of spaces also counts as empty.
    /// </summary>
    public bool IstLeer
    {
      get
      {
        return this.LieferscheinNr.Trim() == "";
      }
    }

    public int ID
    {
      get
      {
        return this.id;
      }
    }

    /// <summary>
    /// Builds a digit string that starts with "0" and skips every non-digit. It stops adding once
    /// the string is 10 characters long, so at most 9 digits fit and int.Parse cannot overflow. The
    /// result is then clamped to 0..99999999. Example: "LS-12/34" gives "01234", which is 1234.
    /// "1234567890" gives "0123456789", which is 123456789 and is clamped to 99999999.
    /// </summary>
    public int LieferscheinNummer
    {
      get
      {
        string S = "0";
        string Text = this.LieferscheinNr;
        for (int i = 0; i < Text.Length; ++i)
        {
          char c = Text[i];
          if (S.Length < 10 && c >= '0' && c <= '9')
            S += c.ToString();
        }
        return System.Math.Max(0, System.Math.Min(99999999, int.Parse(S)));
      }
    }

    public string Lieferadresse
    {
      get
      {
        // Trim removes the separating space when the street or the city is empty.
        return (this.Straße + " " + this.Ort).Trim();
      }
    }

    /// <summary>
    /// The getter also trims both fields in place. It pads VDAwerk to exactly 3 characters with
    /// spaces, appends at most 5 characters of VDAabladestelle and trims trailing spaces. Example:
    /// werk "A1" and abladestelle "77" give "A1 77". Werk "A1" with an empty abladestelle gives
    /// "A1".
    /// </summary>
    public string VDAcode
    {
      get
      {
        this.VDAwerk = this.VDAwerk.Trim();
        this.VDAabladestelle = this.VDAabladestelle.Trim();
        string str = "";
        for (int index = 0; index < 3; ++index)
          str += (this.VDAwerk.Length > index ? this.VDAwerk[index] : ' ').ToString();
        for (int index = 0; index < 5 && index < this.VDAabladestelle.Length; ++index)
          str += this.VDAabladestelle[index].ToString();
        return str.TrimEnd();
      }
      // The setter reverses the getter. Characters 0 to 2 go to VDAwerk, characters 3 to 7 go to
      // VDAabladestelle, and anything past 8 characters is dropped. Null clears both parts.
      set
      {
        this.VDAwerk = "";
        this.VDAabladestelle = "";
        if (value != null)
        {
          for (int index = 0; index < 8 && index < value.Length; ++index)
          {
            if (index < 3)
              this.VDAwerk += value[index].ToString();
            else
              this.VDAabladestelle += value[index].ToString();
          }
        }
        this.VDAwerk = this.VDAwerk.Trim();
        this.VDAabladestelle = this.VDAabladestelle.Trim();
      }
    }

    /// <summary>
    /// Deletes only this note's own row. Resetting id means a later Save inserts a new row instead
    /// of updating the deleted one.
    /// </summary>
    public void Delete()
    {
      DbConnection.Current.nonquery("DELETE FROM sendung3ls WHERE sendung3lsid=" + this.id.ToString());
      this.id = 0;
    }

    public void Save()
    {
      // The country column is always written empty. Reading VDAcode here trims both VDA fields as
      // a side effect. Gedruckt is stored as 1 or 0, which matches Row2Ls reading it back as a
      // 16-bit value equal to 1.
      Parameter[] Params = new Parameter[]{ new Parameter("sendung3id", this.SendungID), new Parameter("alandname", ""), new Parameter("alsnummer", this.LieferscheinNr), new Parameter("apostfach", this.Postfach), new Parameter("astrasse", this.Straße), new Parameter("aplz", this.PLZ), new Parameter("aort", this.Ort), new Parameter("alagerkunde", this.LagerKunde), new Parameter("azeichenkunde", this.ZeichenKunde), new Parameter("azusatz", this.Zusatzdaten), new Parameter("avdacode", this.VDAcode), new Parameter("versandart", this.Versandart.ID), new Parameter("egedruckt", (this.Gedruckt ? 1 : 0)) };
      if (this.id == 0)
        this.id = DbConnection.Current.InsertValues_ID("sendung3ls", Params);
      else
        DbConnection.Current.UpdateValues("sendung3ls", "sendung3lsid=" + this.id.ToString(), Params);
    }

    /// <summary>
    /// Only the first matching row is used. The result is null when the query returns no rows.
    /// </summary>
    private static Sendung3Lieferschein GetLieferschein(string Query)
    {
      Sendung3Lieferschein lieferschein = null;
      using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(Query))
      {
        if (RD.Read())
          lieferschein = Sendung3Lieferschein.Row2Ls(RD);
      }
      return lieferschein;
    }

    /// <summary>
    /// The result is keyed by shipment ID, then by note ID. Orphans are deleted before the query so
    /// that deleted notes cannot appear in the result.
    /// </summary>
    public static SortedList<int, SortedList<int, Sendung3Lieferschein>> GetLieferscheine(Verladung Verladung)
    {
      DbConnection Current = DbConnection.Current;
      SortedList<int, SortedList<int, Sendung3Lieferschein>> lieferscheine = new SortedList<int, SortedList<int, Sendung3Lieferschein>>();
      SortedList<int, Sendung3Lieferschein> sortedList = null;
      Sendung3Lieferschein.VerwaisteEinträgeLöschen(Verladung);
      string Query = "SELECT ls.* FROM sendung3ls ls JOIN sendung3 s ON s.Sendung3ID=ls.Sendung3ID AND s.VerladungID=" + Verladung.ID.ToString() + " ORDER BY ls.Sendung3ID,Sendung3LsID";
      using (IDataReaderEx RD = Current.getResultReaderEx(Query))
      {
        while (RD.Read())
        {
          int Int32 = RD.GetInt32("Sendung3ID");
          if (!lieferscheine.TryGetValue(Int32, out sortedList))
          {
            sortedList = new SortedList<int, Sendung3Lieferschein>();
            lieferscheine.Add(Int32, sortedList);
          }
          sortedList.Add(RD.GetInt32("Sendung3LsID"), Sendung3Lieferschein.Row2Ls(RD));
        }
      }
      return lieferscheine;
    }

    /// <summary>
    /// Returns "" for a null or empty number or when nothing conflicts. Otherwise it adds one line
    /// for each other note row, excluding row ID, that has the same number and whose Verladung has
    /// the same jahr as the Verladung of SendungID.
    /// </summary>
    public static string IstEindeutig(int ID, string LieferscheinNr, int SendungID)
    {
      if (string.IsNullOrEmpty(LieferscheinNr))
        return "";
      string meldung = "";
      string Query = "SELECT v.nummer,v.sendungsnummer,s.slbnummerpostfix FROM sendung3 s JOIN sendung3ls ls ON ls.sendung3id=s.sendung3id AND NOT (ls.sendung3lsid=" + ID.ToString() + ") AND ls.alsnummer='" + DbTools.Escape(LieferscheinNr) + "' JOIN verladung v ON v.verladungid=s.verladungid JOIN sendung3 thiss ON thiss.sendung3id=" + SendungID.ToString() + " JOIN verladung thisv ON thisv.verladungid=thiss.verladungid AND thisv.jahr=v.jahr";
      using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(Query))
      {
        while (RD.Read())
        {
          // The shipment label is 100 times sendungsnummer plus the postfix, zero-padded, keeping
          // the last 8 characters. Example: 123 and 4 give 12304, which becomes "0000012304" and
          // then "00012304".
          string sendungsKennung = "00000" + (100 * RD.GetInt32("sendungsnummer") + RD.GetInt32("slbnummerpostfix")).ToString();
          if (sendungsKennung.Length > 8)
            sendungsKennung = sendungsKennung.Substring(sendungsKennung.Length - 8, 8);
          meldung = meldung + Sprachtools.Translate("Verladung {0};", RD.GetInt64("nummer")) + Sprachtools.Translate("Sendung {0}\r\n", sendungsKennung);
        }
      }
      return meldung;
    }

    /// <summary>
    /// Reads only the first row. If nothing matches, the result is just "\r\n".
    /// </summary>
    public static string KundenNrBezAusLieferschein(int Hauptbelegposid)
    {
      DbConnection Current = DbConnection.Current;
      string kundennummer = "";
      string bezeichnung = "";
      string Query = "SELECT k.Nummer, blan.aBez FROM bestellunglieferanschriften blan ";
      Query += "JOIN BestellungartikelPositionen bap ON blan.BestellungLieferanschriftenID = bap.LieferanschriftID ";
      Query += "JOIN kunden k ON k.kundenid=blan.kundenid ";
      Query += "WHERE bap.BestellungArtikelpositionenID=" + Hauptbelegposid.ToString();
      using (IDataReaderEx RD = Current.getResultReaderEx(Query))
      {
        if (RD.Read())
        {
          kundennummer = RD.GetString("Nummer");
          bezeichnung = RD.GetString("abez");
        }
      }
      return kundennummer + "\r\n" + bezeichnung;
    }

    public static Sendung3Lieferschein LadeLieferschein(string LieferscheinNr, string postfach, string Straße, string plz, string ort, string LagerKunde, string ZeichenKunde, string Zusatzdaten, string VDAcode, VDAversandart Versandart, int SendungID, bool erzeugen)
    {
      DbConnection Current = DbConnection.Current;
      // An empty code is derived from the note number first, so the lookup and a newly created
      // note use the same code.
      VDAcode = string.IsNullOrEmpty(VDAcode) ? Sendung3Lieferschein.VDACodeAusLieferschein(LieferscheinNr) : VDAcode;
      // A match needs the same shipment, number, code, post box, street, postcode, city and
      // shipping type. LagerKunde, ZeichenKunde and Zusatzdaten do not affect the match.
      string Query = "SELECT * FROM sendung3ls WHERE Sendung3ID=" + SendungID.ToString() + " AND aLsNummer='" + DbTools.Escape(LieferscheinNr) + "' AND aVdaCode='" + DbTools.Escape(VDAcode) + "' AND aPostfach='" + DbTools.Escape(postfach) + "' AND aStrasse='" + DbTools.Escape(Straße) + "' AND aPlz='" + DbTools.Escape(plz) + "' AND aOrt='" + DbTools.Escape(ort) + "' AND Versandart=" + Versandart.ID.ToString();
      Sendung3Lieferschein lieferschein = Sendung3Lieferschein.GetLieferschein(Query);
      // When erzeugen is false and nothing matches, null is returned and nothing is written.
      if (lieferschein == null & erzeugen)
      {
        lieferschein = new Sendung3Lieferschein();
        lieferschein.LieferscheinNr = LieferscheinNr;
        lieferschein.Postfach = postfach;
        lieferschein.Straße = Straße;
        lieferschein.PLZ = plz;
        lieferschein.Ort = ort;
        lieferschein.LagerKunde = LagerKunde;
        lieferschein.ZeichenKunde = ZeichenKunde;
        // Assigning through the setter splits the code into VDAwerk and VDAabladestelle and drops
        // anything past 8 characters.
        lieferschein.VDAcode = VDAcode;
        lieferschein.Zusatzdaten = Zusatzdaten;
        lieferschein.Versandart = Versandart;
        lieferschein.SendungID = SendungID;
        lieferschein.Gedruckt = false;
        lieferschein.Save();
      }
      return lieferschein;
    }

    private static Sendung3Lieferschein Row2Ls(IDataReaderEx RD)
    {
      // VDAcode is assigned through its setter, so the stored code is split back into its two
      // parts.
      return new Sendung3Lieferschein() { id = RD.GetInt32("sendung3lsid"), SendungID = RD.GetInt32("sendung3id"), LieferscheinNr = RD.GetString("alsnummer"), Postfach = RD.GetString("apostfach"), Straße = RD.GetString("astrasse"), PLZ = RD.GetString("aplz"), Ort = RD.GetString("aort"), LagerKunde = RD.GetString("alagerkunde"), ZeichenKunde = RD.GetString("azeichenkunde"), Zusatzdaten = RD.GetString("azusatz"), VDAcode = RD.GetString("avdacode"), Versandart = VDAversandart.GetByID(RD.GetInt32("versandart")), Gedruckt = RD.GetInt16("egedruckt") == 1 };
    }

    /// <summary>
    /// Returns "" when the number is not a plain integer in invariant culture or no AnspID is
    /// found. Otherwise it returns the aVDACode of that contact.
    /// </summary>
    private static string VDACodeAusLieferschein(string Lsnr)
    {
      DbConnection Current = DbConnection.Current;
      long belegnummer;
      if (!long.TryParse(Lsnr, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out belegnummer))
        return "";
      string Query = "SELECT AnspID FROM einkaufbeleg WHERE Belegnummer=" + belegnummer.ToString(System.Globalization.CultureInfo.InvariantCulture) + " AND Belegtyp IN(3,4)";
      string str = Current.gettext(Query);
      if (!string.IsNullOrEmpty(str))
      {
        string Query1 = "SELECT aVDACode FROM ansprechpartner WHERE AnspID=" + str;
        return Current.gettext(Query1);
      }
      return "";
    }

    /// <summary>
    /// The first query lists the notes of every shipment in this Verladung. The second lists the
    /// notes that positions of those shipments still refer to.
    /// </summary>
    public static List<int> VerwaisteEinträgeLöschen(Verladung Verladung)
    {
      return Sendung3Lieferschein.VerwaisteEinträgeLöschen("SELECT DISTINCT ls.Sendung3LsID FROM sendung3ls ls JOIN sendung3 s ON s.Sendung3ID=ls.Sendung3ID AND s.VerladungID=" + Verladung.ID.ToString(), "SELECT DISTINCT p.Sendung3LsID FROM sendung3position p JOIN sendung3 s ON s.Sendung3ID=p.Sendung3ID AND s.VerladungID=" + Verladung.ID.ToString() + " WHERE p.Sendung3LsID IS NOT NULL");
    }

    /// <summary>
    /// Does the same check limited to a single shipment.
    /// </summary>
    public static List<int> VerwaisteEinträgeLöschen(Sendung3 Sendung)
    {
      return Sendung3Lieferschein.VerwaisteEinträgeLöschen("SELECT DISTINCT ls.Sendung3LsID FROM sendung3ls ls WHERE ls.Sendung3ID=" + Sendung.ID.ToString(), "SELECT DISTINCT p.sendung3lsid FROM sendung3position p WHERE p.Sendung3ID=" + Sendung.ID.ToString() + " AND p.Sendung3LsID IS NOT NULL");
    }

    /// <summary>
    /// Collects the candidate note IDs, marks those that appear in the second query, deletes the
    /// unmarked ones and returns their IDs.
    /// </summary>
    private static List<int> VerwaisteEinträgeLöschen(string Query1, string Query2)
    {
      DbConnection Current = DbConnection.Current;
      SortedList<int, Sendung3Lieferschein.BoolWrapper> sortedList = new SortedList<int, Sendung3Lieferschein.BoolWrapper>();
      List<int> gelöschteIDs = new List<int>();
      using (IDataReaderEx RD = Current.getResultReaderEx(Query1))
      {
        // Reading stops at the first row whose ID is NULL.
        while (RD.Read() && !RD.IsDBNull("Sendung3LsID"))
          sortedList.Add(RD.GetInt32("Sendung3LsID"), new Sendung3Lieferschein.BoolWrapper());
      }
      using (IDataReaderEx resultReaderEx = Current.getResultReaderEx(Query2))
      {
        Sendung3Lieferschein.BoolWrapper wrapper;
        while (resultReaderEx.Read())
        {
          // IDs referenced by positions but missing from the first query are ignored.
          if (!resultReaderEx.IsDBNull("Sendung3LsID") && sortedList.TryGetValue(resultReaderEx.GetInt32("Sendung3LsID"), out wrapper))
            wrapper.Value = true;
        }
      }
      string Text = "";
      for (int index = 0; index < sortedList.Count; ++index)
      {
        if (!sortedList.Values[index].Value)
        {
          // Text keeps a leading comma, which Substring(1) removes before the DELETE.
          Text += "," + sortedList.Keys[index].ToString();
          gelöschteIDs.Add(sortedList.Keys[index]);
        }
        // Sends a DELETE after every 500th entry and after the last entry, so no statement lists
        // more than 500 IDs. Example: with 1200 candidates it flushes at indexes 499, 999 and
        // 1199, and a batch with no orphans sends nothing.
        if (index == sortedList.Count - 1 || index % 500 == 499)
        {
          if (Text != "")
          {
            Current.nonquery("DELETE FROM sendung3ls WHERE Sendung3LsID IN(" + Text.Substring(1) + ")");
            Text = "";
          }
        }
      }
      return gelöschteIDs;
    }

    /// <summary>
    /// This is a class rather than a bare bool so that the flag set through the TryGetValue result
    /// changes the entry held in the sorted list itself.
    /// </summary>
    private class BoolWrapper
    {
      public bool Value;
    }
  }
}

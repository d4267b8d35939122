#region USING

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary.Base;
using Daten;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Serials;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
#endregion

namespace WaWi.Artikel.Lagerverwaltung
{
  /// <summary>
  /// Zentrale Klasse für die Lagerverwaltung.
  /// </summary>
  public sealed partial class Lagerverwaltung
  {
    #region VARIABLES

    #region public

    /// <summary>
    /// gibt an, ob in der impliziten Inventurobjekterfassung die entsprechende MessageBox angezeigt werden soll.
    /// </summary>
    public static bool inventurmeldunganzeigen = true;
    /// <summary>
    /// Shared across all callers and threads, because it is static.
    /// </summary>
    private static bool lagerbestandsWarnungIgnorieren = false;
    public static bool LagersperreAktiv = true;
    private static bool meldunganzeigen = true;
    /// <summary>
    /// Static and process-wide, so it is shared by all open forms.
    /// </summary>
    public static int LetzteWarnung = 0;
    public static string LetzterArtikel = "";
    public static string LetzterLagerPlatz = "";
    #endregion public

    #region private

    /// <summary>
    /// Beim Aktualisieren soll immer dann eine AusnahmeingabeDialog geöffnet werden, wenn die
    /// KnotenmethodenmCheckin bzw. mCheckout erfolgreich aufgerufen werden konnten. Diese Variable
    /// ermöglicht es, diese Ausnahmebehandlung für bestimmte Fälle auszusetzen. Standardmäßig wird bei
    /// erfolgreicher Ausführung der Knotenmethoden die Ausnahmebehandlung NICHT ausgesetzt.
    /// </summary>
    public static bool TrotzdemAusnahmeWerfen = false;

    /// <summary>
    /// Zielbelegtyp für das Kardex-Lager.
    /// </summary>
    public static string ZielbelegtypKardex = "Kardex";

    /// <summary>
    /// Zielbelegtyp für den SK-tronic Bestandsabgleich.
    /// </summary>
    public static string ZielbelegtypSK = "SK-tronic Bestandsabgleich";
    #endregion private

    #endregion VARIABLES

    #region METHODS

    #region public

    #region Überlieferungsrückstandsermittlung
    /// <summary>
    /// Rechnet neue Lieferfertigkeitswerte aus
    /// </summary>
    /// <param name="Beleg"></param>
    /// <param name="Artikel"></param>
    public static void UpdateBelegeLieferbarkeit(IBeleg Beleg, Variante Artikel)
    {
      // A null Beleg means all orders. A non-null Beleg of any other type is skipped.
      if (Beleg != null && Beleg.BelegTyp != BelegTyp.Bestellung) return;

      //This method is transaction safe.
      int Retries = 10;
      bool Commit = false;

      // Retries the whole transaction after a deadlock. After the retries are used up, the
      // exception is thrown again. Any other exception leaves the loop through the rollback in
      // finally.
      do
      {
        string where;

        var conn = DatabaseLibrary.DbConnection.Current;

        where = Beleg == null ? "" : " AND b.BelegID=" + Beleg.ID.ToString();
        if (Artikel != null) where += " AND p.ArtikelID=" + Artikel.ID.ToString();
        try
        {
          conn.BeginTransaction_OBSOLETE();

          // Positions whose whole quantity has already been called off get 0 and are skipped by
          // the later statements, which filter on fpMenge<>fpAbgerufeneMenge.
          conn.nonquery("UPDATE einkaufbeleg b JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID SET p.Lieferfertig=0 WHERE p.fpMenge=p.fpAbgerufeneMenge AND bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND b.bGeschuetzt=0 AND b.Belegtyp=" + Convert.ToInt32(BelegTyp.Bestellung).ToString() + where);
          // Open positions first get the item's plain stock. The list statements that follow
          // refine this value, so this statement must stay before them.
          conn.nonquery("UPDATE einkaufbeleg b JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID JOIN varianten v ON v.VariantenID=p.ArtikelID SET p.Lieferfertig=v.fpBestand WHERE p.fpMenge<>p.fpAbgerufeneMenge AND bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND b.bGeschuetzt=0 AND b.BelegTyp=" + Convert.ToInt32(BelegTyp.Bestellung).ToString() + where);
          // Correlated subquery that refers to the alias p of the outer UPDATE, so it only works
          // when spliced into that statement.
          string unterartikelsql = "(SELECT MIN(v.fpBestand DIV sp1.fpMenge) FROM stklst_positionen sp1 JOIN varianten v on v.variantenID=sp1.artikelID WHERE sp1.StuecklistenID=p.StuecklisteID)";
          // For list items this overwrites the stock value set by the previous statement. The
          // number of complete sets is the smallest quotient of component stock over quantity per
          // set. For example, components with stock 10/2 and 7/3 give MIN(5, 2) = 2. DIV
          // truncates, so partial sets are not counted.
          conn.nonquery("UPDATE einkaufbeleg b JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID SET p.Lieferfertig=" + unterartikelsql + " WHERE p.fpMenge<>p.fpAbgerufeneMenge AND bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND b.bGeschuetzt=0 AND p.ePositionsTyp=" + Convert.ToInt32(PositionsTyp.Stückliste).ToString() + " AND b.Belegtyp=" + Convert.ToInt32(BelegTyp.Bestellung).ToString() + where);

          // Resolves two-level nested lists: sp1 rows are positions of the ordered list, and sp2
          // rows are positions of the sub-list that sp1 points to through sp1.ArtikelID. The
          // component quantity per unit is sp1.fpMenge * sp2.fpMenge. For example, 2 * 3 = 6 per
          // unit, so a stock of 20 gives 20 div 6 = 3. When several rows match one position, the
          // value that ends up stored is not chosen by the statement.
          conn.nonquery("UPDATE einkaufbeleg b JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID JOIN stklst_positionen sp1 on sp1.StuecklistenID=p.StuecklisteID JOIN stklst_positionen sp2 on sp1.Art=" + Convert.ToInt32(PositionsTyp.Stückliste).ToString() + " JOIN varianten v on v.VariantenID=sp2.ArtikelID JOIN basisartikel ba on ba.BasisartikelID=v.BasisartikelID SET p.Lieferfertig=v.fpBestand div (sp1.fpMenge * sp2.fpMenge) WHERE p.fpMenge<>p.fpAbgerufeneMenge AND bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND b.bGeschuetzt=0 AND b.Belegtyp=" + Convert.ToInt32(BelegTyp.Bestellung).ToString() + where + " AND sp2.StuecklistenID=sp1.ArtikelID");
          // Runs last so that the header flag sees the final position values. The flag is true
          // when any position of the order has a positive Lieferfertig.
          conn.nonquery("UPDATE einkaufbeleg b JOIN bestellungartikelpositionen p ON b.BelegID=p.BestellungID SET b.bLieferfertig=EXISTS(SELECT 1 FROM bestellungartikelpositionen p2 WHERE p2.BestellungID=b.BelegID AND p2.Lieferfertig>0) WHERE bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND b.bGeschuetzt=0 AND b.Belegtyp=" + Convert.ToInt32(BelegTyp.Bestellung).ToString() + where);

          conn.Commit_OBSOLETE();
          Commit = true;
        }
        catch (DatabaseLibrary.ZephirDeadLockException zdlex)
        {
          VerweisManager.SendException(zdlex);
          // The post-decrement allows 11 attempts in total, not 10.
          if (Retries-- <= 0) throw;
        }
        finally
        {
          // Runs on every failed attempt, including the deadlock retry path, so the next attempt
          // starts without an open transaction.
          if (!Commit) conn.Rollback_OBSOLETE();
        }
      }
      while (!Commit);
    }
    #endregion
    #endregion public
    #endregion METHODS
  }

  /// <summary>
  /// Einkaufsdaten (EK-Preis, EK-Faktor und Einkaufsdatum).
  /// </summary>
  public class EinkaufDaten
  {
    /// <summary>
    /// Leaves the date null, unlike the parameterized constructor.
    /// </summary>
    public  EinkaufDaten()
    {
      EKP = 0;
      EKFaktorID = 0;
      EinkaufDatum = null;
    }

    public EinkaufDaten(decimal EKP, int EKFaktorID)
    {
      this.EKP = EKP;
      this.EKFaktorID = EKFaktorID;
      // Takes the date from the database server, so this constructor needs an open connection.
      SetzteAkuellesDatum();
    }

    public void SetzteAkuellesDatum()
    {
      this.EinkaufDatum = (ZephirDate)DbConnection.Current.GetDate();
    }

    #region PUBLIC

    /// <summary>
    /// Datum des Einkaufdatums von Artikelobjekten.
    /// </summary>
    public ZephirDate EinkaufDatum;

    /// <summary>
    /// Der EK-Preis.
    /// </summary>
    public decimal EKP;

    /// <summary>
    /// Die ID des EK-Faktors.
    /// </summary>
    public int EKFaktorID;
    #endregion
  }

  /// <summary>
  /// Ausnahmeklasse welche in die LEO-Ebene geworfen wird, falls dieses Objekt zu VIEL ausgelagert wird.
  /// </summary>
  public class LEOwirdNegativException : ZephirIllegalOperationException
  {
    /// <param name="Leo"></param>
    public LEOwirdNegativException(LagerEinzelobjekt Leo) : base("")
    {
      // Exposes the object ID to handlers through Data. The message itself is empty.
      this.Data.Add("LeoID", Leo.ID);
    }
  }

  /// <summary>
  /// Thrown when a stock movement would take the stock below zero.
  /// </summary>
  public class LagerbestandWirdNegativException : ZephirIllegalOperationException
  {
    /// <param name="Meldung"></param>
    public LagerbestandWirdNegativException(string Meldung) : base(Meldung)
    {
      // Assigns the field from its own property, so artikel stays null with this constructor.
      this.artikel = this.Artikel;
    }

    /// <param name="Artikel"></param>
    /// <param name="Lagerplatz"></param>
    /// <param name="Message"></param>
    public LagerbestandWirdNegativException(Variante Artikel, LagerPlatz Lagerplatz, string Message) : base(Message)
    {
      this.artikel = Artikel;
    }

    #region PUBLIC

    public Variante Artikel
    {
      get { return this.artikel; }
    }

    #endregion
    private Variante artikel;
  }

  /// <summary>
  /// Thrown when an object with matching identifiers cannot be found in sufficient quantity. The
  /// message lists the identifying details.
  /// </summary>
  public class SerialNichtGefundenException : ZephirIllegalOperationException
  {
    /// <param name="Artikel"></param>
    /// <param name="Obj"></param>
    /// <param name="Lagerplatz"></param>
    /// <param name="Menge"></param>
    public SerialNichtGefundenException(Variante Artikel, ILagerObjekt Obj, LagerPlatz Lagerplatz, decimal Menge) : base(MakeMessage(Artikel, Obj, Lagerplatz, Menge))
    {
    }

    private static string MakeMessage(Variante Artikel, ILagerObjekt Obj, LagerPlatz Lagerplatz, decimal Menge)
    {
      string SN, CHN, ZN, ZV, none;

      none = Sprachtools.Translate("(Keine)");

      // With no object, only the item description is reported and the location details are left
      // out.
      if (Obj == null)
      {
        return Sprachtools.Translate("Der Artikel '{0}' konnte nicht in ausreichender Menge gefunden werden.", Artikel.Bezeichnung);
      }

      // Missing identifiers are shown as the translated "(Keine)". Each line appears only if the
      // base item actually manages that kind of number.
      SN = Obj.Serial ?? none;
      CHN = Obj.Charge ?? none;
      ZN = Obj.Zeichnungsnummer ?? none;
      ZV = Obj.Version ?? none;

      Basisartikel Basisartikel = Artikel.BasisArtikel;
      System.Text.StringBuilder nachricht = new System.Text.StringBuilder("\r\n");
      nachricht.AppendLine(Sprachtools.Translate(" • Artikel-Nr.: {0}", Artikel.Artikelnummer));
      nachricht.AppendLine(Sprachtools.Translate(" • Artikel-Bez.: {0}", Artikel.Bezeichnung));
      if (Basisartikel.SerienNrVerw != SerienNrVerw.Keine) nachricht.AppendLine(Sprachtools.Translate(" • Serien-Nr.: {0}", SN));
      if (Basisartikel.ChargenNrVerw != ChargenNrVerw.Keine) nachricht.AppendLine(Sprachtools.Translate(" • Chargen-Nr.: {0}", CHN));
      if (Basisartikel.ZeichnungsNrVerw != ZeichnungsNrVerw.Keine)
      {
        nachricht.AppendLine(Sprachtools.Translate(" • Zeichnungs-Nr.: {0}", ZN));
        nachricht.AppendLine(Sprachtools.Translate(" • Zeichnungs-Vers.: {0}", ZV));
      }
      if (Obj.Lieferant != null) nachricht.AppendLine(Sprachtools.Translate(" • Lieferant: {0}", Obj.Lieferant.Firmenname));
      if (Obj.Hersteller != null) nachricht.AppendLine(Sprachtools.Translate(" • Hersteller: {0}", Obj.Hersteller.Firmenname));
      if (Obj.HerstellungsDatum != null) nachricht.AppendLine(Sprachtools.Translate(" • Herstellungsdatum: {0}", Obj.HerstellungsDatum.Datum.ToShortDateString()));
      if (Obj.MHD != null) nachricht.AppendLine(Sprachtools.Translate(" • Mindesthaltbarkeitsdatum: {0}", Obj.MHD.Datum.ToShortDateString()));
      if (Obj.VerfallsDatum != null) nachricht.AppendLine(Sprachtools.Translate(" • Verfallsdatum: {0}", Obj.VerfallsDatum.Datum.ToShortDateString()));
      if (Obj.EinkaufsDatum != null) nachricht.AppendLine(Sprachtools.Translate(" • EK-Datum: {0}", Obj.EinkaufsDatum.Datum.ToShortDateString()));
      nachricht.AppendLine(Sprachtools.Translate(" • EK-Preis: {0}", Format.Einzelpreis(Obj.EKP, ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS)));
      // Menge is reported as the actual quantity found, while the object's own quantity is
      // reported as the target quantity.
      nachricht.AppendLine(Sprachtools.Translate(" • Ist-Menge: {0}", Format.NKSMinAnzeige(Menge)));
      nachricht.AppendLine(Sprachtools.Translate(" • Soll-Menge: {0}", Format.NKSMinAnzeige(Obj.Menge)));
      if (Lagerplatz != null)
      {
        nachricht.AppendLine(Sprachtools.Translate(" • Lager-Nr.: {0}", Lagerplatz.FullNumber));
        nachricht.AppendLine(Sprachtools.Translate(" • Lager: {0}", Lagerplatz.FullName));
      }
      return Sprachtools.Translate("Der Artikel konnte nicht in ausreichender Menge gefunden werden.{0}", nachricht.ToString());
    }
  }

  /// <summary>
  /// Aufzählung der verschiedenen Lagerhaltungsstrategien.
  /// </summary>
  public class Lagerhaltungsstrategien : EnumWrapper
  {
    private Lagerhaltungsstrategien(int ID, string Bez) : base(ID, Bez, null)
    {
    }

    /// <summary>
    /// Unbekannte Lagerhaltungsstrategie.
    /// </summary>
    public static readonly Lagerhaltungsstrategien Unbekannt = new Lagerhaltungsstrategien(0, Sprachtools.Translate("Unbekannt"));

    /// <summary>
    /// First in first out. Hierbei wird der älteste Artikel verwendet und entnommen.
    /// </summary>
    public static readonly Lagerhaltungsstrategien FIFO = new Lagerhaltungsstrategien(1, Sprachtools.Translate("FIFO"));

    /// <summary>
    /// Last in first out. Hier wird der neueste Artikel verwendet und entnommen.
    /// </summary>
    public static readonly Lagerhaltungsstrategien LIFO = new Lagerhaltungsstrategien(2, Sprachtools.Translate("LIFO"));

    /// <summary>
    /// Kleinster EK-Preis. Der Artikel mit dem kleinsten Einkaufspreis.
    /// </summary>
    public static readonly Lagerhaltungsstrategien KleinsterEKP = new Lagerhaltungsstrategien(3, Sprachtools.Translate("Kleinster EKP"));

    /// <summary>
    /// Größter EK-Preis. Der Artikel mit dem größten Einkaufspreis.
    /// </summary>
    public static readonly Lagerhaltungsstrategien GrößterEKP = new Lagerhaltungsstrategien(4, Sprachtools.Translate("Größter EKP"));

    /// <summary>
    /// Returns all declared strategies, including Unbekannt.
    /// </summary>
    public static Lagerhaltungsstrategien[] GetValues()
    {
      return (Lagerhaltungsstrategien[])EnumWrapper.GetValues(typeof(Lagerhaltungsstrategien));
    }

    public static Lagerhaltungsstrategien GetByID(int Val)
    {
      // Negative IDs are clamped to 0, so they resolve to Unbekannt.
      return (Lagerhaltungsstrategien)EnumWrapper.GetByID(typeof(Lagerhaltungsstrategien), Val < 0 ? 0 : Val);
    }
  }

  /// <summary>
  /// Stock figures for an item. The fields are plain values with no checks between them.
  /// </summary>
  [Serializable]
  public class LagerInfo
  {
    /// <summary>
    /// Gibt den Bestand an (kann auch negativ sein).
    /// </summary>
    public decimal Bestand;

    /// <summary>
    /// Bestellt beziffert offene Mengen bei Bestellungen.
    /// </summary>
    public decimal Bestellt;

    /// <summary>
    /// Gibt die Menge an, die zurzeit für Fertigungsaufträge entnommen ist.
    /// </summary>
    public decimal InProduktion;

    /// <summary>
    /// Gibt die Obergrenze der Artikelbevorratung an.
    /// </summary>
    public decimal Max;

    /// <summary>
    /// Gibt die Untergrenze der Artikelbevorratung an.
    /// Bei Unterschreitung der Untergrenze kann ein Bestellvorschlag erzeugt werden.
    /// </summary>
    public decimal Min;

    /// <summary>
    /// Gibt an wieviel zurzeit bewegt werden kann.
    /// </summary>
    public decimal Norm;

    /// <summary>
    /// Reserviert beziffert die Mengen, für Kundenaufträge, die zurzeit reserviert sind.
    /// </summary>
    public decimal Reserviert;

    /// <summary>
    /// Rückgabemenge.
    /// </summary>
    public decimal Rückgabe;

    /// <summary>
    /// Rücknahmemenge.
    /// </summary>
    public decimal Rücknahme;

    /// <summary>
    /// Clientseitige Zusatzinformation.
    /// </summary>
    public object Tag;

    /// <summary>
    /// Gibt die Menge an, die zurzeit verfügt ist.
    /// </summary>
    public decimal Verfügt;

    public static void GetBestandUndKBS(int VariantenID, bool PPSEinheit, ref decimal Bestand, ref decimal KBS, ref string Einheit)
    {
      // Reset first so that the caller gets 0 and not a stale value when no row is found.
      KBS = 0;
      Bestand = 0;
      // ELT picks a name column by eVkEinheitModus, counting from 1. A value of 0 or out of range
      // makes ELT return NULL, and the unit symbol is used instead.
      string sel = PPSEinheit ? "e.aEinheitenzeichen AS eh" : "IFNULL(ELT(ba.eVkEinheitModus,e.aEinheitenzeichen,e.aBez,e.aBezeichnungMZ),e.aEinheitenzeichen) AS eh";
      string j = PPSEinheit ? " JOIN ppseinheit e ON ba.ppseinheitid=e.EinheitID" : " JOIN ppseinheit e ON ba.VkEinheitID=e.EinheitID";
      // t1 and t2 each always return exactly one row, even when they sum nothing. A row is missing
      // only if the variant does not exist, and then both quantities stay 0 and Einheit is left
      // unchanged.
      using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(

        "SELECT t1.bestand,t2.kbs,ba.fpFaktorVKzuPPS,"+sel+" FROM (" +
        "SELECT SUM(lv.fpBestand) AS bestand FROM lagervariante lv JOIN Lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID AND lv.variantenid=" + VariantenID.ToString() + " JOIN Lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID AND lb.eTyp=" + LagerTyp.Normal.ID.ToString() +
        ") AS t1," +
        "(SELECT SUM(lv.fpBestand) AS kbs FROM lagervariante lv JOIN Lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID AND lv.variantenid=" + VariantenID.ToString() + " JOIN Lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID AND lb.eTyp=" + LagerTyp.Kundenbeistelllager.ID.ToString() +
        ") AS t2," +
        "basisartikel ba JOIN varianten v ON v.basisartikelid=ba.basisartikelid AND v.VariantenID=" + VariantenID.ToString() + j))
      {
        if (reader.Read())
        { //Normalbestand
          // SUM over zero rows returns NULL. This is read as 0 here, assuming the null-safe reader
          // maps NULL that way.
          Bestand = reader.GetNullsafeDecimal("bestand");
          KBS = reader.GetNullsafeDecimal("kbs");
          // Stock is kept in selling units. Both quantities are scaled into production units. For
          // example, a stock of 4 with a factor of 12 gives 48.
          if (PPSEinheit)
          {
            Bestand *= reader.GetNullsafeDecimal("fpFaktorVKzuPPS");
            KBS *= reader.GetNullsafeDecimal("fpFaktorVKzuPPS");
          }
          Einheit = new ZJson(User.Current.IsoCode, reader.GetNullsafeString("eh")).GetString();
        }
      }
    }
    /// <summary>
    /// Copies only the base fields. BestandHypothetisch stays 0.
    /// </summary>
    public static LagerInfoMAC KonvertiereZuLagerinfoMAC(LagerInfo Lagerinfo)
    {
      return new LagerInfoMAC() { Bestand = Lagerinfo.Bestand, Bestellt = Lagerinfo.Bestellt, InProduktion = Lagerinfo.InProduktion, Max = Lagerinfo.Max, Min = Lagerinfo.Min, Norm = Lagerinfo.Norm, Reserviert = Lagerinfo.Reserviert, Rückgabe = Lagerinfo.Rückgabe, Rücknahme = Lagerinfo.Rücknahme, Tag = Lagerinfo.Tag, Verfügt = Lagerinfo.Verfügt };
    }
  }

  /// <summary>
  /// Enthält zusätzlich den hypothetischen Bestand.
  /// </summary>
  public class LagerInfoMAC : LagerInfo
  {
    /// <summary>
    /// Hypothetical stock in addition to the base stock values.
    /// </summary>
    public decimal BestandHypothetisch;
  }

  /// <summary>
  /// Stock figures together with the item, store and place they refer to.
  /// </summary>
  [Serializable]
  public class ExtendedLagerInfo : LagerInfo
  {
    /// <summary>
    /// gibt den Artikel an auf den sich die Informationen beziehen.
    /// </summary>
    public int ArtikelID;

    /// <summary>
    /// Identifies the store the information refers to.
    /// </summary>
    public int LagerID;

    /// <summary>
    /// Identifies the storage place the information refers to.
    /// </summary>
    public int LagerPlatzID;

    /// <summary>
    /// Bezeichnung des Lagers.
    /// </summary>
    public string LagerName;
  }

  /// <summary>
  /// Open order data for one order position.
  /// </summary>
  [Serializable]
  public class BestellungenInfo
  {
    /// <summary>
    /// Ruft das Lieferdatum ab oder legt dieses fest.
    /// </summary>
    public DateTime DateLieferdatum;

    /// <summary>
    /// Ruft das Datum ab, wann die Ware beim Lieferanten verfügbar ist oder legt dieses fest.
    /// </summary>
    public DateTime DateBestätigt;

    /// <summary>
    /// Warenrest in VK-Einheit
    /// </summary>
    public decimal WarenrestVKE;

    /// <summary>
    /// Gibt die BelegID an.
    /// </summary>
    public int BelegID;

    /// <summary>
    /// Belegnummer des Bestellbelegs.
    /// </summary>
    public int Belegnummer;

    /// <summary>
    /// Ruft das bestätigte Datum ab, falls gesetzt, sonst das Lieferdatum.
    /// </summary>
    public DateTime DateLieferOderBestätigt { get { return (this.DateBestätigt == default(DateTime)) ? this.DateLieferdatum : this.DateBestätigt; } }


    /// <summary>
    /// Identifies the order position the remaining quantity belongs to.
    /// </summary>
    public int BestellungPositionID;
  }

  /// <summary>
  /// Repräsentiert den Lagertyp eines Lagerbereiches.
  /// </summary>
  public class LagerTyp  : EnumWrapper
  {
    /// <param name="ID"></param>
    /// <param name="Bez"></param>
    private LagerTyp(int ID, string Bez) : base(ID, Bez, null)
    {
    }

    public static LagerTyp GetByID(int Val)
    {
      return (LagerTyp)EnumWrapper.GetByID(typeof(LagerTyp), Val);
    }

    public static LagerTyp[] GetValues()
    {
      return (LagerTyp[])EnumWrapper.GetValues(typeof(LagerTyp));
    }

    /// <summary>
    /// IDs are not in declaration order. Inventurlager is 2, Warenausgangslager is 3 and
    /// Kundenkonsignationslager is 5. The IDs, not the order, are what the SQL compares against
    /// eTyp.
    /// </summary>
    public static readonly LagerTyp Hilfslager = new LagerTyp(-1, Sprachtools.Translate("Hilfslager"));
    public static readonly LagerTyp Normal = new LagerTyp(0, Sprachtools.Translate("Normal"));
    public static readonly LagerTyp Wareneingangslager = new LagerTyp(1, Sprachtools.Translate("Wareneingangslager"));
    public static readonly LagerTyp Warenausgangslager = new LagerTyp(3, Sprachtools.Translate("Warenausgangslager"));
    public static readonly LagerTyp Reparaturlager = new LagerTyp(4, Sprachtools.Translate("Reparaturlager"));
    public static readonly LagerTyp Inventurlager = new LagerTyp(2, Sprachtools.Translate("Inventurlager"));
    public static readonly LagerTyp Kundenbeistelllager = new LagerTyp(6, Sprachtools.Translate("Kundenbeistelllager"));
    public static readonly LagerTyp Lieferantenbeistelllager = new LagerTyp(7, Sprachtools.Translate("Lieferantenbeistelllager"));
    public static readonly LagerTyp Kundenkonsignationslager = new LagerTyp(5, Sprachtools.Translate("Kundenkonsignationslager"));
    public static readonly LagerTyp Lieferantenkonsignationslager = new LagerTyp(8, Sprachtools.Translate("Lieferantenkonsignationslager"));
    public static readonly LagerTyp ManuelleLagerwahl = new LagerTyp(9, Sprachtools.Translate("Manuelle Lagerwahl"));
    public static readonly LagerTyp Ausstattungslager = new LagerTyp(10, Sprachtools.Translate("Ausstattungslager"));
    public static readonly LagerTyp Ausleihlager = new LagerTyp(11, Sprachtools.Translate("Ausleihlager"));
  }
  /// <summary>
  /// Codiert Lagerplatz und Objekt zu einem Artikel-Objekt, welches im sinne der Lagerhaltung korrekt behandelt werden kann.
  /// </summary>
  public class ArtikelObjekt
  {
    /// <summary>
    /// Erzeugt ein neues Artikelobjekt
    /// </summary>
    public ArtikelObjekt()
    {
    }

    /// <summary>
    /// Shallow copy. ArtikelPosition, the konsignation flags, LagerObjekte, the LP fields and the
    /// Überlieferung flags are not copied.
    /// </summary>
    public ArtikelObjekt(ArtikelObjekt AO)
    {
      EKP = AO.EKP;
      Menge = AO.Menge;
      Artikel = AO.Artikel;
      EKFaktorID = AO.EKFaktorID;
      LagerPlatz = AO.LagerPlatz;
      LagerObjekt = AO.LagerObjekt;
      LagerplanungsObjekt = AO.LagerplanungsObjekt;
      this.UrsprungsLagerPlatz = AO.UrsprungsLagerPlatz;
      this.KummulierterEKPentnahme = AO.KummulierterEKPentnahme;
    }

    public Variante Artikel
    {
      get
      {
        // Loaded lazily from the ID on first access and cached afterwards. An ID set through
        // ArtikelID alone does not clear an object already cached.
        if (artikel == null && DatensatzToolkit.IsValidID(artikelID)) artikel = Variante.Load(artikelID);
        return artikel;
      }
      set
      {
        // Setting the object keeps the ID in sync, and null yields the null-safe ID.
        artikel = value;
        artikelID = DatensatzToolkit.GetNullSafeID(value);
      }
    }

    public Basisartikel BasisArtikel { get { return this.Artikel?.BasisArtikel; } }

    /// <summary>
    /// Das Lagerobjekt.
    /// </summary>
    public ILagerObjekt LagerObjekt
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return lagerObjekt; }
      set { lagerObjekt = value; }
    }

    /// <summary>
    /// Ruft die zugehörige Artikelposition ab oder legt diese fest.
    /// </summary>
    public IArtikelPosition ArtikelPosition
    {
      get { return this.artikelposition; }
      set { this.artikelposition = value; }
    }

    /// <summary>
    /// die Lagerplanungsklasse.
    /// </summary>
    public ILagerplanung LagerplanungsObjekt
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return lagerplanungsObjekt; }
      set { lagerplanungsObjekt = value; }
    }

    /// <summary>
    /// Der Lagerplatz des Artikelobjekts.
    /// </summary>
    public LagerPlatz LagerPlatz
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return lagerPlatz; }
      set { lagerPlatz = value; }
    }

    /// <summary>
    /// Der Lagerplatz aus welchem das Artikelobjekt ursprünglich entnommen wird.
    /// </summary>
    public LagerPlatz UrsprungsLagerPlatz
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this.ursprungsLagerPlatz; }
      set { this.ursprungsLagerPlatz = value; }
    }

    /// <summary>
    /// Gibt an ob es sich um eine Einkaufskonsignation handelt.
    /// </summary>
    public bool EinkaufKonsignation
    {
      get { return einkaufkonsignation; }
      set { einkaufkonsignation = value; }
    }

    /// <summary>
    /// Gibt an ob es sich um eine Verkaufskonsignation handelt.
    /// </summary>
    public bool VerkaufKonsignation
    {
      get { return verkaufkonsignation; }
      set { verkaufkonsignation = value; }
    }
    #region PUBLIC

    /// <summary>
    /// Gibt an ob ein Lagerobjekt zugeordnet ist.
    /// </summary>
    public bool SerialFührung { get { return lagerObjekt != null; } }

    /// <summary>
    /// Der EK-Preis.
    /// </summary>
    public decimal EKP
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return ekp; }
      set { ekp = value; }
    }

    /// <summary>
    /// Die Menge.
    /// </summary>
    public decimal Menge
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return menge; }
      set { menge = value; }
    }

    /// <summary>
    /// Die ID des Artikels.
    /// </summary>
    public int ArtikelID
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return artikelID; }
      set { artikelID = value; }
    }

    /// <summary>
    /// Die ID des EK-Faktors.
    /// </summary>
    public int EKFaktorID
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return ekFaktorID; }
      set { ekFaktorID = value; }
    }

    #region Zugriffsbezeichner
    #region private

    /// <summary>
    /// Kumulierter EK-Preis der Entnahme.
    /// </summary>
    public decimal KummulierterEKPentnahme;

    private bool überlieferungberücksichtigen;

    /// <summary>
    /// Gibt an ob die Überlieferung berücksichtitgen werden soll.
    /// </summary>
    public bool Überlieferungberücksichtigen
    {
      get { return this.überlieferungberücksichtigen; }
      // The setter changes Menge by subtracting the position's Überlieferungsmenge each time true
      // is assigned with a position present. Assigning true twice subtracts it twice, and
      // assigning false never adds it back.
      set
      {
        this.überlieferungberücksichtigen = value;
        if (this.überlieferungberücksichtigen && this.ArtikelPosition != null)
        {
          this.Menge -= this.ArtikelPosition.Überlieferungsmenge;
        }
      }
    }

    /// <summary>
    /// Freigabe zum überliefern.
    /// </summary>
    public const bool FreigabeÜberlieferung = true;

    /// <summary>
    /// Gibt an ob der Ursprungslagerplatz verwendet wird.
    /// </summary>
    public bool UrsprungslagerplatzVerwenden;

    #endregion private
    #endregion Zugriffsbezeichner

    /// <summary>
    /// Gibt an ob es sich um eine Beistellung ohne Hilfslagerverkauf handelt.
    /// </summary>
    public bool BeistellungOhneHilfslagerVerkauf;

    #region PROTECTED

    /// <summary>
    /// Gibt an ob es sich bei der Bewegung um eine Einkaufskonsignation handelt.
    /// </summary>
    protected bool einkaufkonsignation;

    /// <summary>
    /// Die Lagerobjekte.
    /// </summary>
    public List<ILagerObjekt> LagerObjekte = new List<ILagerObjekt>();

    protected ILagerObjekt lagerObjekt;

    /// <summary>
    /// Der Artikel (Variante).
    /// </summary>
    protected Variante artikel;

    /// <summary>
    /// Lagerplatz, des Originalartikels.
    /// </summary>
    protected LagerPlatz ursprungsLagerPlatz;

    protected ILagerplanung lagerplanungsObjekt;

    /// <summary>
    /// Der Lagerplatz bei dem die Artikelposition zuständig ist.
    /// </summary>
    protected LagerPlatz lagerPlatz;

    /// <summary>
    /// Der Lagerplatz der entnommen werden soll.
    /// </summary>
    public LagerPlatz EntnahmeLP;

    /// <summary>
    /// Der Lagerplatz wo einsortiert werden soll.
    /// </summary>
    public LagerPlatz AblageLP;
    private IArtikelPosition artikelposition;
    protected bool verkaufkonsignation;

    /// <summary>
    /// Enthält den EK.
    /// </summary>
    protected decimal ekp;

    /// <summary>
    /// Enthält die Menge.
    /// </summary>
    protected decimal menge;
    /// <summary>
    /// Gibt die artikelid an.
    /// </summary>
    private int artikelID;

    /// <summary>
    /// Enthält den EKFaktor.
    /// </summary>
    private int ekFaktorID;
    #endregion

    #endregion
  }
}

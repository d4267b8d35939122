/*
 * Holds one user's plan-board display settings for one row dimension and stores them in the table
 * plantafelDimensionEinstellungen. Each row is keyed by the user's ID and the row dimension's ID.
 * The constructor sets defaults and a lookup that turns stored byte IDs back into description
 * objects. Load reads the matching row and overwrites the dimensions, sortings, label tuples,
 * sizes and option bits; when there is no row, it inserts the current values instead. Save only
 * updates that row, so Load must have run once for the key before Save has anything to change.
 * BezeichnungDimension1/2 and BalkenBezeichnung2 are not part of the stored columns.
 */
using System;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.BaseControls.PlantafelControl;

public class PlantafelDimensionEinstellungen
{
    /// <summary>
    /// ID is the value Load reads as a byte and passes back through the lookup to get the
    /// description.
    /// </summary>
    public interface IDimensionBeschreibung
    {
        int ID { get; }
        String Bezeichnung { get; }
    }

    /// <summary>
    /// Used only by Load; it may return null for an ID it does not know, and that null is stored in
    /// the property as is.
    /// </summary>
    private Func<int, IDimensionBeschreibung?> getBeschreibungByID;
    protected DbConnection dbConn => DbConnection.Current;
    /// <summary>
    /// These defaults stay in effect until Load finds a row, and they are what the first insert
    /// writes.
    /// </summary>
    public int ZeilenHöhe { get; set; } = 10;
    public int LevelVersatz { get; set; } = 1;
    public int KollisionVersatz { get; set; } = 3;
    public bool AnsichtmodusVerfügbar { get; set; } = true;

    public PlantafelDimensionEinstellungen(Benutzerverwaltung.User User, PlantafelDimension ZeilenDimension,
        PlantafelDimension DefaultLevelDimension, PlantafelDimension DefaultColorDimension,
        Func<int, IDimensionBeschreibung?> GetBeschreibungByID)
    {
        this.User = User;
        this.ZeilenDimension = ZeilenDimension;
        LevelDimension = DefaultLevelDimension;
        ColorDimension = DefaultColorDimension;
        getBeschreibungByID = GetBeschreibungByID;
    }

    public Benutzerverwaltung.User User { get; }
    public PlantafelDimension ZeilenDimension { get; }
    public PlantafelDimension LevelDimension { get; set; }
    public PlantafelDimension ColorDimension { get; set; }

    public PlantafelDimension BezeichnungDimension1 { get; set; }
    public PlantafelDimension BezeichnungDimension2 { get; set; }

    /// <summary>
    /// Load sets these to null when the column is DBNull; otherwise it asks the lookup for the
    /// description.
    /// </summary>
    public IDimensionBeschreibung? ZeilenSortierung { get; set; }
    public IDimensionBeschreibung? LevelSortierung { get; set; }

    public bool ZeilenSortierungAbwärts { get; set; }
    public bool LevelSortierungAbwärts { get; set; }

    /// <summary>
    /// Each of the three elements is loaded on its own, so any mix of them can be null.
    /// </summary>
    public (IDimensionBeschreibung?, IDimensionBeschreibung?, IDimensionBeschreibung?) ZeilenGruppierung
    {
        get;
        set;
    }

    public (IDimensionBeschreibung?, IDimensionBeschreibung?, IDimensionBeschreibung?) ZeilenBezeichnung1
    {
        get;
        set;
    }

    public (IDimensionBeschreibung?, IDimensionBeschreibung?, IDimensionBeschreibung?) ZeilenBezeichnung2
    {
        get;
        set;
    }

    public (IDimensionBeschreibung?, IDimensionBeschreibung?, IDimensionBeschreibung?) ZeilenBezeichnung3
    {
        get;
        set;
    }

    public (IDimensionBeschreibung?, IDimensionBeschreibung?, IDimensionBeschreibung?) BalkenBezeichnung1
    {
        get;
        set;
    }

    public (IDimensionBeschreibung?, IDimensionBeschreibung?, IDimensionBeschreibung?) BalkenBezeichnung2
    {
        get;
        set;
    }

    public bool ShowAusgeblendeteZeilen { get; set; }
    public bool ShowLeereZeilen { get; set; }

    #region Laden und Speichern

    /// <summary>
    /// Column mapping is not by name order: ZeilenBezeichnung2 goes to the Oben columns,
    /// ZeilenBezeichnung3 to Unten and ZeilenBezeichnung1 to Zeile. The five flags are packed into
    /// one integer; for example, ShowLeereZeilen and ZeilenSortierungAbwärts alone give 2 | 8 = 10.
    /// </summary>
    private Parameter[] GetSaveParameter() => new Parameter[]
    {
        new("UserID", User.ID),
        new("eZeilenDimension", ZeilenDimension.ID),
        new("eLevelDimension", LevelDimension.ID),
        new("eColorDimension", ColorDimension.ID),
        new("eBeschreibungGruppe1", ZeilenGruppierung.Item1),
        new("eBeschreibungGruppe2", ZeilenGruppierung.Item2),
        new("eBeschreibungGruppe3", ZeilenGruppierung.Item3),
        new("eBeschreibungOben1", ZeilenBezeichnung2.Item1),
        new("eBeschreibungOben2", ZeilenBezeichnung2.Item2),
        new("eBeschreibungOben3", ZeilenBezeichnung2.Item3),
        new("eBeschreibungUnten1", ZeilenBezeichnung3.Item1),
        new("eBeschreibungUnten2", ZeilenBezeichnung3.Item2),
        new("eBeschreibungUnten3", ZeilenBezeichnung3.Item3),
        new("eBeschreibungZeile1", ZeilenBezeichnung1.Item1),
        new("eBeschreibungZeile2", ZeilenBezeichnung1.Item2),
        new("eBeschreibungZeile3", ZeilenBezeichnung1.Item3),
        new("eBeschreibungColor1", BalkenBezeichnung1.Item1),
        new("eBeschreibungColor2", BalkenBezeichnung1.Item2),
        new("eBeschreibungColor3", BalkenBezeichnung1.Item3),
        new("eZeilenSortierung", ZeilenSortierung),
        new("eLevelSortierung", LevelSortierung),
        new("ZeilenHoehe", ZeilenHöhe),
        new("LevelVersatz", LevelVersatz),
        new("KollisionVersatz", KollisionVersatz),
        new("Optionen",
            (ShowAusgeblendeteZeilen ? 1 : 0) |
            (ShowLeereZeilen ? 2 : 0) |
            (AnsichtmodusVerfügbar ? 4 : 0) |
            (ZeilenSortierungAbwärts ? 8 : 0) |
            (LevelSortierungAbwärts ? 16 : 0))
    };

    public void Save()
    {
        // Without a user there is no key for the row, so nothing is written.
        if (User == null)
        {
            return;
        }

        // This is an update only; the row is created by Load when it is missing.
        dbConn.UpdateValues("plantafelDimensionEinstellungen",
            $"UserID = {User.ID} AND eZeilenDimension = {ZeilenDimension.ID}", GetSaveParameter());
    }

    public void Load()
    {
        if (User == null)
        {
            return;
        }

        // Only the first row read is used; the key is the same user and row dimension as in Save.
        using var result = dbConn.getResultReaderEx(
            $"SELECT * FROM plantafelDimensionEinstellungen WHERE UserID = {User.ID} AND eZeilenDimension = {ZeilenDimension.ID}");
        if (result.Read())
        {
            // The level and color dimensions are stored as bytes and mapped back through
            // EnumWrapper.GetByID.
            LevelDimension = EnumWrapper.GetByID<PlantafelDimension>(result.GetByte("eLevelDimension"));
            ColorDimension = EnumWrapper.GetByID<PlantafelDimension>(result.GetByte("eColorDimension"));

            // DBNull means no sorting; otherwise the stored byte is resolved through the lookup
            // given to the constructor.
            ZeilenSortierung = result.IsDBNull("eZeilenSortierung")
                ? null
                : getBeschreibungByID(result.GetByte("eZeilenSortierung"));
            LevelSortierung = result.IsDBNull("eLevelSortierung")
                ? null
                : getBeschreibungByID(result.GetByte("eLevelSortierung"));
            ZeilenGruppierung = (
                result.IsDBNull("eBeschreibungGruppe1")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungGruppe1")),
                result.IsDBNull("eBeschreibungGruppe2")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungGruppe2")),
                result.IsDBNull("eBeschreibungGruppe3")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungGruppe3")));
            ZeilenBezeichnung2 = (
                result.IsDBNull("eBeschreibungOben1")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungOben1")),
                result.IsDBNull("eBeschreibungOben2")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungOben2")),
                result.IsDBNull("eBeschreibungOben3")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungOben3")));
            ZeilenBezeichnung3 = (
                result.IsDBNull("eBeschreibungUnten1")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungUnten1")),
                result.IsDBNull("eBeschreibungUnten2")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungUnten2")),
                result.IsDBNull("eBeschreibungUnten3")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungUnten3")));
            ZeilenBezeichnung1 = (
                result.IsDBNull("eBeschreibungZeile1")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungZeile1")),
                result.IsDBNull("eBeschreibungZeile2")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungZeile2")),
                result.IsDBNull("eBeschreibungZeile3")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungZeile3")));
            BalkenBezeichnung1 = (
                result.IsDBNull("eBeschreibungColor1")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungColor1")),
                result.IsDBNull("eBeschreibungColor2")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungColor2")),
                result.IsDBNull("eBeschreibungColor3")
                    ? null
                    : getBeschreibungByID(result.GetByte("eBeschreibungColor3")));
            // These replace the defaults of 10, 1 and 3.
            ZeilenHöhe = result.GetInt32("ZeilenHoehe");
            LevelVersatz = result.GetInt32("LevelVersatz");
            KollisionVersatz = result.GetInt32("KollisionVersatz");

            // Each flag is one bit, matching GetSaveParameter. Example: 10 sets ShowLeereZeilen
            // and ZeilenSortierungAbwärts and clears the other three.
            int options = result.GetInt32("Optionen");
            ShowAusgeblendeteZeilen = ((options & 1) == 1);
            ShowLeereZeilen = ((options & 2) == 2);
            AnsichtmodusVerfügbar = ((options & 4) == 4);
            ZeilenSortierungAbwärts = ((options & 8) == 8);
            LevelSortierungAbwärts = ((options & 16) == 16);
        }
        else
        {
            // No stored row yet: the current values (constructor defaults plus anything set before
            // Load) are inserted, so a later Save has a row to update.
            dbConn.InsertValues("plantafelDimensionEinstellungen", GetSaveParameter());
        }
    }

    #endregion
}

/*
 * Loads and stores how one plan-board element is drawn, keyed by a dimension and a string key, in
 * the table plantafelElementEinstellungen. The settings are background color, hatching, comment
 * and a hidden-row flag. The constructor calls Discard, which reads the row or, if there is none,
 * picks a generated light color and inserts a row, so creating an instance can write to the
 * database. Property setters do not track changes; callers mark them with SetModified, which also
 * runs the optional callback, and Save writes only while Modified is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.BaseControls.PlantafelControl;

public class PlantafelElementEinstellungen : IDatensatz, IDatenbankZeile
{
    protected DbConnection dbConn => DbConnection.Current;
    public string Kommentar { get; set; } = String.Empty;
    private Action? onModified;

    public PlantafelElementEinstellungen(PlantafelDimension PlantafelDimension, string Key, Action? OnModifiziert = null)
    {
        this.PlantafelDimension = PlantafelDimension;
        this.Key = Key;
        onModified = OnModifiziert;
        Discard();
    }

    public PlantafelDimension PlantafelDimension { get; }
    public string Key { get; }
    /// <summary>
    /// The key is placed inside a quoted SQL literal, so single quotes are doubled; for example,
    /// a'b becomes a''b.
    /// </summary>
    private string? SqlKey => Key?.Replace("'", "''");
    public int BackgroundColorRaw { get; set; }

    public Color BackgroundColor
    {
        // The raw integer holds the full ARGB value including alpha, so ToArgb and FromArgb
        // round-trip it.
        get => Color.FromArgb(BackgroundColorRaw);
        set =>
            BackgroundColorRaw = value.ToArgb();
    }

    public bool IsSchraffiert { get; set; }
    public bool ZeileIsAusgeblendet { get; set; }
    public bool Modified { get; private set; }
    bool IDatensatz.IsNew => false;

    /// <summary>
    /// Rows have no numeric ID; they are found by key and dimension only.
    /// </summary>
    int IDatabaseRow.ID => throw new NotSupportedException();

    /// <summary>
    /// Each read creates a new brush, which the caller owns and must dispose.
    /// </summary>
    public Brush BackgroundBrush =>
        IsSchraffiert
            ? new HatchBrush(HatchStyle.DarkDownwardDiagonal, BackgroundColor, Color.White)
            : new SolidBrush(BackgroundColor);

    private Parameter[] GetSaveParameter() => new Parameter[]
    {
        new Parameter("ePlantafelDimension", this.PlantafelDimension),
        new Parameter("aKey", Key),
        new Parameter("BackgroundColor", BackgroundColorRaw),
        new Parameter("StyleOptionen", IsSchraffiert ? 1 : 0),
        new Parameter("aKommentar", Kommentar),
        new Parameter("bIsAusgeblendet", ZeileIsAusgeblendet)
    };

    #region IDatensatz Implementierung

    /// <summary>
    /// Modified is cleared even when nothing was written.
    /// </summary>
    public void Save()
    {
        if (Modified)
        {
            dbConn.UpdateValues("plantafelElementEinstellungen",
                $"aKey = '{SqlKey}' AND ePlantafelDimension = {PlantafelDimension.ID}", GetSaveParameter());
        }

        Modified = false;
    }

    public void Delete()
    {
        dbConn.DeleteRow("plantafelElementEinstellungen",
            $"aKey = '{SqlKey}' AND ePlantafelDimension = {(int)PlantafelDimension}");
    }

    public void Discard()
    {
        using var measure = DatabaseLibrary.Tools.Measure.UsingSpan("PlantafelElementEinstellungen.Discard");
        // Clearing first means a reload drops any unsaved marks, whichever branch follows.
        Modified = false;
        using var res = dbConn.getResultReaderEx(
            $"SELECT * FROM plantafelElementEinstellungen WHERE aKey = '{SqlKey}' AND ePlantafelDimension = {(int)PlantafelDimension}");
        if (res.Read())
        {
            BackgroundColorRaw = res.GetInt32("BackgroundColor");
            Kommentar = res.GetString("aKommentar");
            ZeileIsAusgeblendet = res.GetBoolean("bIsAusgeblendet");

            int options = res.GetInt32("StyleOptionen");
            IsSchraffiert = ((options & 1) == 1);
        }
        else
        {
            // A missing row gets a generated light color before insertion, so the stored row and
            // this object agree.
            BackgroundColor = PlantafelTools.CreateHelleFarbe();

            dbConn.InsertValues("plantafelElementEinstellungen", GetSaveParameter());
        }
    }

    /// <summary>
    /// Call this after changing any property; otherwise Save skips the update.
    /// </summary>
    public void SetModified()
    {
        Modified = true;
        this.onModified?.Invoke();
    }

    #endregion
}

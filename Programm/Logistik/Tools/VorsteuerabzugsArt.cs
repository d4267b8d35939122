/*
 * Defines the three modes of input tax deduction for a vehicle as fixed EnumWrapper instances with
 * IDs 0, 1 and 2, for none, half and full deduction. They are found by ID or listed through the
 * base class helpers.
 */
using Daten.Mgmt.Personal;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Logistik.Tools;

public class VorsteuerabzugsArt : EnumWrapper
{
    public static readonly VorsteuerabzugsArt Keine = new VorsteuerabzugsArt(0, Sprachtools.Translate("Kein Abzug"));

    public static readonly VorsteuerabzugsArt Fünfzig = new VorsteuerabzugsArt(1, "50%");

    public static readonly VorsteuerabzugsArt Hundert = new VorsteuerabzugsArt(2, "100%");

    private VorsteuerabzugsArt(int id, string bez)
        : base(id, bez)
    {
    }

    /// <summary>
    /// Das Fahrzeug speichert die Art als Zahl (fpUSTVorabzug); die Fahrzeugauswertung vergleicht sie direkt mit den Arten.
    /// </summary>
    public static implicit operator decimal(VorsteuerabzugsArt Art) => Art.ID;

    /// <summary>
    /// The cast requires the base lookup to return an instance of this class for the given ID.
    /// </summary>
    public static VorsteuerabzugsArt GetByID(int val)
    {
        return (VorsteuerabzugsArt)EnumWrapper.GetByID(typeof(VorsteuerabzugsArt), val);
    }

    public static VorsteuerabzugsArt[] GetValues()
    {
        return (VorsteuerabzugsArt[])EnumWrapper.GetValues(typeof(VorsteuerabzugsArt));
    }
}

/*
 * Holds one shared, lazily created settings object with a list of states, a parent routing ID and
 * a flag, plus two enum-like types built on EnumWrapper. Each of those types declares fixed static
 * instances with translated labels and looks them up through the base class's type-based GetValues
 * and GetByID.
 */
namespace PPS.Enumerations;
public class KalkulationStatiLetzterFA
{
    internal System.Collections.ArrayList Stati;
    internal int ParentTechID;
    public bool UseLastSettingsIfPossible;
    private static KalkulationStatiLetzterFA singleton;
    /// <summary>
    /// The constructor is private, so outside code gets the object only through Singleton.
    /// </summary>
    private KalkulationStatiLetzterFA()
    {
    }

    public static KalkulationStatiLetzterFA Singleton
    {
        get
        {
            // The object is created on the first read and given defaults: ID 0, flag false, empty
            // list. Every later read returns that same object.
            if (singleton == null)
            {
                singleton = new KalkulationStatiLetzterFA();
                singleton.ParentTechID = 0;
                singleton.UseLastSettingsIfPossible = false;
                singleton.Stati = new System.Collections.ArrayList();
            }
            return singleton;
        }
    }
}
public class AgWerteAus : WindowsControlLibrary.Base.EnumWrapper
{
    /// <summary>
    /// The numbers 0 and 1 are the IDs that GetByID(val) matches against.
    /// </summary>
    public static AgWerteAus AusStamm = new AgWerteAus(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kosten der Ressourcen aus Stamm heranziehen"));
    public static AgWerteAus Fix = new AgWerteAus(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Kosten der Ressourcen fix eingeben"));
    public AgWerteAus(int val, string bez)
        : base(val, bez, null)
    {
    }
    public static AgWerteAus[] GetValues()
    {
        return (AgWerteAus[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(AgWerteAus));
    }
    public static AgWerteAus GetByID(int val)
    {
        return (AgWerteAus)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(AgWerteAus), val);
    }
}

public class Fertigungskonzept : WindowsControlLibrary.Base.EnumWrapper
{
    /// <summary>
    /// Unlike AgWerteAus, the constructor is private, so only this class can create values, as the
    /// two static fields below do.
    /// </summary>
    private Fertigungskonzept(int val, string bez)
        : base(val, bez, null)
    {
    }
    public static Fertigungskonzept[] GetValues()
    {
        return (Fertigungskonzept[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(Fertigungskonzept));
    }
    public static Fertigungskonzept GetByID(int val)
    {
        return (Fertigungskonzept)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(Fertigungskonzept), val);
    }

    public static Fertigungskonzept Restriktiv = new Fertigungskonzept(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("restriktiv"));
    public static Fertigungskonzept Flexibel = new Fertigungskonzept(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("flexibel"));
}

/*
 * Defines fixed, closed sets of selectable values for the logistics module: usage type, fuel type,
 * reminder type and logbook search field. Each class derives from EnumWrapper, hides its
 * constructor and exposes its values only as static readonly instances, each built with an integer
 * id and a translated label. The labels are translated once, when each class's static fields are
 * initialized. The hiding GetByID and GetValues methods pass their own type to the EnumWrapper
 * lookup, so callers get typed results without casting.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Logistik.Tools
{
    // Fahrzeug Verbindung/Route usw.
    public class NutzungsArt : EnumWrapper
    {
        /// <summary>
        /// Short code kept next to the base label. For Keiner it is a fixed "-" that is not
        /// translated; the other values translate theirs through TranslateDom in the Logistik
        /// domain.
        /// </summary>
        public readonly string KurzBez;
        private NutzungsArt(int id, string bez, string Kurzbez) : base(id, bez, null)
        {
            KurzBez = Kurzbez;
        }

        /// <summary>
        /// Id 0 stands for no preset, so a zero id resolves to this value rather than to a real
        /// usage type.
        /// </summary>
        public static readonly NutzungsArt Keiner = new NutzungsArt(0, Sprachtools.Translate("Keine Vorgabe"), "-");
        public static readonly NutzungsArt Privat = new NutzungsArt(1, Sprachtools.Translate("Privat"), Sprachtools.TranslateDom(Domain.Logistik,"P"));
        public static readonly NutzungsArt Geschäftlich = new NutzungsArt(2, Sprachtools.Translate("Geschäftlich"), Sprachtools.TranslateDom(Domain.Logistik, "G"));
        public static readonly NutzungsArt Wohnung = new NutzungsArt(3,  Sprachtools.Translate("Wohnung <-> Arbeit"), Sprachtools.TranslateDom(Domain.Logistik, "WA"));

        /// <summary>
        /// Declared with new to hide the untyped base method. It passes typeof(NutzungsArt) so the
        /// lookup stays within this class, then casts the result.
        /// </summary>
        public static new NutzungsArt GetByID(int val)
        {
            return (NutzungsArt)EnumWrapper.GetByID(typeof(NutzungsArt), val);
        }

        /// <summary>
        /// Same pattern as GetByID: the base call gets this class's type and the result is cast to
        /// the typed array.
        /// </summary>
        public static new NutzungsArt[] GetValues()
        {
            return (NutzungsArt[])EnumWrapper.GetValues(typeof(NutzungsArt));
        }
    }

    public class KraftstoffArt : EnumWrapper
    {
        private KraftstoffArt(int id, string bez) : base(id, bez, null) { }

        /// <summary>
        /// Normal is the only fuel label translated through TranslateDom with the Logistik domain;
        /// the other labels use plain Translate.
        /// </summary>
        public static readonly KraftstoffArt Normal = new KraftstoffArt(0, Sprachtools.TranslateDom(Domain.Logistik, "Normal"));
        public static readonly KraftstoffArt Super = new KraftstoffArt(1, Sprachtools.Translate("Super"));
        public static readonly KraftstoffArt Superplus = new KraftstoffArt(2, Sprachtools.Translate("Super Plus"));
        public static readonly KraftstoffArt Diesel = new KraftstoffArt(3, Sprachtools.Translate("Diesel"));
        public static readonly KraftstoffArt Gemisch = new KraftstoffArt(4, Sprachtools.Translate("Gemisch"));
        public static readonly KraftstoffArt Autogas = new KraftstoffArt(5, Sprachtools.Translate("Autogas"));
        public static readonly KraftstoffArt Erdgas = new KraftstoffArt(6, Sprachtools.Translate("Erdgas"));
        public static readonly KraftstoffArt Ethanol = new KraftstoffArt(7, Sprachtools.Translate("Ethanol"));
        public static readonly KraftstoffArt Elektro = new KraftstoffArt(8, Sprachtools.Translate("Elektro"));
        public static readonly KraftstoffArt Wasserstoff = new KraftstoffArt(9, Sprachtools.Translate("Wasserstoff"));
        public static readonly KraftstoffArt Andere = new KraftstoffArt(10, Sprachtools.Translate("Andere"));

        /// <summary>
        /// SuperE10 and Benzin take ids 11 and 12, after Andere (10), so the ids do not follow the
        /// grouping of the labels. Changing an existing id changes which instance a stored integer
        /// resolves to through GetByID.
        /// </summary>
        public static readonly KraftstoffArt SuperE10 = new KraftstoffArt(11, Sprachtools.Translate("Super E10"));
        public static readonly KraftstoffArt Benzin = new KraftstoffArt(12, Sprachtools.Translate("Benzin"));


        public static new KraftstoffArt GetByID(int val)
        {
            return (KraftstoffArt)EnumWrapper.GetByID(typeof(KraftstoffArt), val);
        }

        public static new KraftstoffArt[] GetValues()
        {
            return (KraftstoffArt[])EnumWrapper.GetValues(typeof(KraftstoffArt));
        }
    }

    public class ErinnerungsArt : EnumWrapper
    {
        /// <summary>
        /// As in the other wrappers, the private constructor limits the set to the four static
        /// instances below.
        /// </summary>
        private ErinnerungsArt(int id, string bez) : base(id, bez, null) { }

        public static readonly ErinnerungsArt Datum= new ErinnerungsArt(0, Sprachtools.Translate("Datum"));
        public static readonly ErinnerungsArt KmStand = new ErinnerungsArt(1, Sprachtools.Translate("Km Stand"));
        /// <summary>
        /// The combined variants get their own ids, 2 and 3, instead of a combination of ids 0 and
        /// 1. Their labels are the only thing here that tells them apart.
        /// </summary>
        public static readonly ErinnerungsArt DatumUNDKmStand = new ErinnerungsArt(2, Sprachtools.Translate("Datum und Km Stand"));
        public static readonly ErinnerungsArt DatumODERKmStand = new ErinnerungsArt(3, Sprachtools.Translate("Datum oder Km Stand"));


        public static new ErinnerungsArt GetByID(int val)
        {
            return (ErinnerungsArt)EnumWrapper.GetByID(typeof(ErinnerungsArt), val);
        }

        public static new ErinnerungsArt[] GetValues()
        {
            return (ErinnerungsArt[])EnumWrapper.GetValues(typeof(ErinnerungsArt));
        }
    }

    public class FahrtenbuchSuchfelder : EnumWrapper
    {
        private FahrtenbuchSuchfelder(int id, string bez) : base(id, bez, null) { }

        /// <summary>
        /// Id 0 is the "all fields" choice, listed beside the entries that each name a single
        /// logbook column.
        /// </summary>
        public static readonly FahrtenbuchSuchfelder Alle = new FahrtenbuchSuchfelder(0, Sprachtools.Translate("Alle Felder"));
        public static readonly FahrtenbuchSuchfelder KmStand = new FahrtenbuchSuchfelder(1, Sprachtools.Translate("Km Stand"));
        public static readonly FahrtenbuchSuchfelder Abfahrt = new FahrtenbuchSuchfelder(2, Sprachtools.Translate("Abfahrt"));
        public static readonly FahrtenbuchSuchfelder Ankunft = new FahrtenbuchSuchfelder(3, Sprachtools.Translate("Ankunft"));
        public static readonly FahrtenbuchSuchfelder VonOrt = new FahrtenbuchSuchfelder(4, Sprachtools.Translate("Abfahrtsort"));
        public static readonly FahrtenbuchSuchfelder NachOrt = new FahrtenbuchSuchfelder(5, Sprachtools.Translate("Ankunftsort"));
        public static readonly FahrtenbuchSuchfelder Route = new FahrtenbuchSuchfelder(6, Sprachtools.Translate("Route"));
        public static readonly FahrtenbuchSuchfelder Fahrer = new FahrtenbuchSuchfelder(7, Sprachtools.Translate("Fahrer"));

        public static new FahrtenbuchSuchfelder GetByID(int val)
        {
            return (FahrtenbuchSuchfelder)EnumWrapper.GetByID(typeof(FahrtenbuchSuchfelder), val);
        }

        public static new FahrtenbuchSuchfelder[] GetValues()
        {
            return (FahrtenbuchSuchfelder[])EnumWrapper.GetValues(typeof(FahrtenbuchSuchfelder));
        }

    }
}

/*
 * Declares the value sets used by the bookkeeping module as EnumWrapper subclasses. Each class has
 * a private constructor, static readonly instances pairing an integer ID with a label, and
 * GetByID/GetValues that pass the class's own Type to EnumWrapper and cast the result back. Labels
 * are computed once, while each class is statically initialized, through Sprachtools.
 * KontenKategorie adds a parent ID so categories form a two-level tree, and VollBezeichnung joins
 * parent and child labels. KontoArt takes its customer and supplier letters from the current
 * user's FiBuParameter setting, read through KennzeichenEinstellung, and falls back to an empty
 * label when that lookup throws ApplicationException.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using FiBuModul.FiBuEinrichtung;

namespace FiBuModul.Base
{
    /// <summary>
    /// Evaluation modes with IDs 0 to 2: simple evaluation, period comparison and percentage share.
    /// </summary>
    public class AuswertungsArt : EnumWrapper
    {
        private AuswertungsArt(int ID, string Bez) : base(ID, Bez)
        {
        }

        /// <summary>
        /// Passes typeof(AuswertungsArt) so EnumWrapper searches only this class's instances, then
        /// casts the returned base object to the concrete type.
        /// </summary>
        public static AuswertungsArt GetByID(int Val)
        {
            return (AuswertungsArt)EnumWrapper.GetByID(typeof(AuswertungsArt), Val);
        }

        /// <summary>
        /// The array cast assumes EnumWrapper builds an array typed as AuswertungsArt[]; the same
        /// pattern repeats in every class below.
        /// </summary>
        public static AuswertungsArt[] GetValues()
        {
            return (AuswertungsArt[])EnumWrapper.GetValues(typeof(AuswertungsArt));
        }

        public static readonly AuswertungsArt Einfach = new AuswertungsArt(0, Sprachtools.Translate("Einfache Auswertung"));

        public static readonly AuswertungsArt Periodenvergleich = new AuswertungsArt(1, Sprachtools.Translate("Periodenvergleich"));

        public static readonly AuswertungsArt Prozent = new AuswertungsArt(2, Sprachtools.Translate("% - Anteil"));
    }

    /// <summary>
    /// Selects which bookings an evaluation covers: all bookings (0), the booking journal (1) or a
    /// batch (2).
    /// </summary>
    public class AuswertungsBereich : EnumWrapper
    {
        private AuswertungsBereich(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static AuswertungsBereich GetByID(int Val)
        {
            return (AuswertungsBereich)EnumWrapper.GetByID(typeof(AuswertungsBereich), Val);
        }

        public static AuswertungsBereich[] GetValues()
        {
            return (AuswertungsBereich[])EnumWrapper.GetValues(typeof(AuswertungsBereich));
        }

        public static readonly AuswertungsBereich Alle = new AuswertungsBereich(0, Sprachtools.Translate("Alle Buchungen"));

        public static readonly AuswertungsBereich Journal = new AuswertungsBereich(1, Sprachtools.Translate("Buchungsjournal"));

        public static readonly AuswertungsBereich Stapel = new AuswertungsBereich(2, Sprachtools.Translate("Stapel"));
    }

    /// <summary>
    /// Period markers with IDs 0 to 4, where 0 means no marker; the integer is what gets stored and
    /// GetByID maps it back to the instance.
    /// </summary>
    public class BPStatus : EnumWrapper
    {
        private BPStatus(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static BPStatus GetByID(int Val)
        {
            return (BPStatus)EnumWrapper.GetByID(typeof(BPStatus), Val);
        }

        public static BPStatus[] GetValues()
        {
            return (BPStatus[])EnumWrapper.GetValues(typeof(BPStatus));
        }

        public static readonly BPStatus Kein = new BPStatus(0, Sprachtools.Translate("Kein"));

        public static readonly BPStatus Aktuell = new BPStatus(1, Sprachtools.Translate("Aktuell"));

        public static readonly BPStatus Folgeperiode = new BPStatus(2, Sprachtools.Translate("Folgeperiode"));

        public static readonly BPStatus Vorperiode = new BPStatus(3, Sprachtools.Translate("Vorperiode"));

        /// <summary>
        /// The label key LtzMonVorjahr goes through Translate like the others, so what is shown
        /// depends on what Sprachtools returns for that key.
        /// </summary>
        public static readonly BPStatus LtzMonVorjahr = new BPStatus(4, Sprachtools.Translate("LtzMonVorjahr"));
    }

    /// <summary>
    /// Year-end closing state: none (0), provisional (1) or final (2).
    /// </summary>
    public class Jahresabschluss : EnumWrapper
    {
        private Jahresabschluss(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static Jahresabschluss GetByID(int Val)
        {
            return (Jahresabschluss)EnumWrapper.GetByID(typeof(Jahresabschluss), Val);
        }

        public static Jahresabschluss[] GetValues()
        {
            return (Jahresabschluss[])EnumWrapper.GetValues(typeof(Jahresabschluss));
        }

        public static readonly Jahresabschluss Kein = new Jahresabschluss(0, Sprachtools.Translate("Kein"));

        public static readonly Jahresabschluss Vorläufig = new Jahresabschluss(1, Sprachtools.Translate("Vorläufig"));

        public static readonly Jahresabschluss Endgültig = new Jahresabschluss(2, Sprachtools.Translate("Endgültig"));
    }

    /// <summary>
    /// Year relative to the current one: none (0), current (1), previous (2) and the one before
    /// that (3).
    /// </summary>
    public class JahrTyp : EnumWrapper
    {
        private JahrTyp(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static JahrTyp GetByID(int Val)
        {
            return (JahrTyp)EnumWrapper.GetByID(typeof(JahrTyp), Val);
        }

        public static JahrTyp[] GetValues()
        {
            return (JahrTyp[])EnumWrapper.GetValues(typeof(JahrTyp));
        }

        public static readonly JahrTyp Kein = new JahrTyp(0, Sprachtools.Translate("Kein"));

        public static readonly JahrTyp Aktuell = new JahrTyp(1, Sprachtools.Translate("Aktuell"));

        public static readonly JahrTyp Vorjahr = new JahrTyp(2, Sprachtools.Translate("Vorjahr"));

        public static readonly JahrTyp Vorvorjahr = new JahrTyp(3, Sprachtools.Translate("Vorvorjahr"));
    }

    /// <summary>
    /// Chooses which letters KontoArt shows for account types; the label of each value spells out
    /// the mapping it stands for.
    /// </summary>
    public class KennzeichenEinstellung : EnumWrapper
    {
        private KennzeichenEinstellung(int ID, string Bez) : base(ID, Bez)
        {
        }


        public static KennzeichenEinstellung GetByID(int Val)
        {
            return (KennzeichenEinstellung)EnumWrapper.GetByID(typeof(KennzeichenEinstellung), Val);
        }

        public static KennzeichenEinstellung[] GetValues()
        {
            return (KennzeichenEinstellung[])EnumWrapper.GetValues(typeof(KennzeichenEinstellung));
        }

        /// <summary>
        /// ID 0: customers are shown as D, suppliers as K and general ledger accounts as S.
        /// </summary>
        public static readonly KennzeichenEinstellung DebitorKreditor = new KennzeichenEinstellung(0, Sprachtools.Translate("D = Debitor, K = Kreditor, S = Sachkonto"));

        /// <summary>
        /// ID 1: customers are shown as K, suppliers as L and general ledger accounts again as S;
        /// any value other than DebitorKreditor leads KontoArt to this mapping.
        /// </summary>
        public static readonly KennzeichenEinstellung KundeLieferant = new KennzeichenEinstellung(1, Sprachtools.Translate("K = Kunde, L = Lieferant, S = Sachkonto"));
    }

    /// <summary>
    /// Account categories arranged as a two-level tree. Top-level entries use round IDs (50, 70,
    /// 100, 200, 220 and so on) and name themselves as parent; children take the IDs just above
    /// their parent and point back to it, for example 101 to 104 under 100.
    /// </summary>
    public class KontenKategorie : EnumWrapper
    {
        /// <summary>
        /// ID of the enclosing top-level category, or this category's own ID when it is top-level;
        /// it must name a declared instance, because VollBezeichnung resolves it with GetByID.
        /// </summary>
        public readonly int ParentID;

        /// <summary>
        /// Unlike the other wrappers, this takes a third argument, the parent ID, which is kept
        /// next to the ID and label held by the base.
        /// </summary>
        private KontenKategorie(int ID, string Bez, int ParentID) : base(ID, Bez)
        {
            this.ParentID = ParentID;
        }


        /// <summary>
        /// Full display label. Example: Forderungen_LaufzeitBis1Jahr has ID 221 and ParentID 220,
        /// so the result is the label of 220, then " / ", then its own label, giving "Forderungen /
        /// Laufzeit bis 1 Jahr" with the German texts. A top-level entry such as 220 returns only
        /// its own label. Only one parent level is added.
        /// </summary>
        public string VollBezeichnung
        {
            get
            {
                if (ID == ParentID)
                {
                    return Bezeichnung;
                }
                else
                {
                    // The parent is looked up on every call instead of being held as a reference,
                    // and the lookup result is dereferenced directly, so ParentID must resolve to
                    // an existing category.
                    return GetByID(ParentID).Bezeichnung + " / " + Bezeichnung;
                }
            }
        }

        public static KontenKategorie GetByID(int Val)
        {
            return (KontenKategorie)EnumWrapper.GetByID(typeof(KontenKategorie), Val);
        }

        public static KontenKategorie[] GetValues()
        {
            return (KontenKategorie[])EnumWrapper.GetValues(typeof(KontenKategorie));
        }

        /// <summary>
        /// Top-level entries pass their own ID as ParentID, which makes VollBezeichnung return the
        /// bare label.
        /// </summary>
        public static readonly KontenKategorie AustehendeEinlagen = new KontenKategorie(50, Sprachtools.Translate("Ausstehende Einlagen"), 50);

        public static readonly KontenKategorie Ingangsetzungsaufwand = new KontenKategorie(70, Sprachtools.Translate("Ingangsetzungsaufwand"), 70);

        public static readonly KontenKategorie Anlagevermögen = new KontenKategorie(100, Sprachtools.Translate("Anlagevermögen"), 100);

        /// <summary>
        /// First child: ID 101, attached to Anlagevermögen (100).
        /// </summary>
        public static readonly KontenKategorie Anlagevermögen_GeschäftsOderFirmenwert = new KontenKategorie(101, Sprachtools.Translate("Geschäfts- oder Firmenwert"), 100);

        public static readonly KontenKategorie Anlagevermögen_Sachanlagen = new KontenKategorie(102, Sprachtools.Translate("Sachanlagen"), 100);

        public static readonly KontenKategorie Anlagevermögen_Finanzanlagen = new KontenKategorie(103, Sprachtools.Translate("Finanzanlagen"), 100);

        public static readonly KontenKategorie Anlagevermögen_Sonstige = new KontenKategorie(104, Sprachtools.Translate("Sonstige"), 100);

        public static readonly KontenKategorie Vorräte = new KontenKategorie(200, Sprachtools.Translate("Vorräte"), 200);

        public static readonly KontenKategorie Forderungen = new KontenKategorie(220, Sprachtools.Translate("Forderungen"), 220);

        public static readonly KontenKategorie Forderungen_LaufzeitBis1Jahr = new KontenKategorie(221, Sprachtools.Translate("Laufzeit bis 1 Jahr"), 220);

        public static readonly KontenKategorie Forderungen_Laufzeit1Bis5Jahre = new KontenKategorie(222, Sprachtools.Translate("Laufzeit 1 bis 5 Jahre"), 220);

        public static readonly KontenKategorie Forderungen_LaufzeitÜber5Jahre = new KontenKategorie(223, Sprachtools.Translate("Laufzeit über 5 Jahre"), 220);

        public static readonly KontenKategorie Forderungen_Sonstige = new KontenKategorie(224, Sprachtools.Translate("Sonstige"), 220);

        /// <summary>
        /// Vorsteuer (225) and Umsatzsteuervorauszahlung (226) hang under Forderungen (220), so
        /// their full labels carry that prefix.
        /// </summary>
        public static readonly KontenKategorie Vorsteuer = new KontenKategorie(225, Sprachtools.Translate("Vorsteuer"), 220);

        public static readonly KontenKategorie Umsatzsteuervorauszahlung = new KontenKategorie(226, Sprachtools.Translate("Umsatzsteuervorauszahlung"), 220);

        /// <summary>
        /// New top-level node 230 with children 231 to 233; IDs between 224 and 230 stay unused.
        /// </summary>
        public static readonly KontenKategorie Wertpapiere = new KontenKategorie(230, Sprachtools.Translate("Wertpapiere"), 230);

        public static readonly KontenKategorie Wertpapiere_Anteile = new KontenKategorie(231, Sprachtools.Translate("Anteile an verbundenen Unternehmen"), 230);

        public static readonly KontenKategorie Wertpapiere_EigeneAnteile = new KontenKategorie(232, Sprachtools.Translate("Eigene Anteile"), 230);

        public static readonly KontenKategorie Wertpapiere_Sonstige = new KontenKategorie(233, Sprachtools.Translate("Sonstige Wertpapiere"), 230);

        public static readonly KontenKategorie Finanzkonten = new KontenKategorie(240, Sprachtools.Translate("Finanzkonten"), 240);

        /// <summary>
        /// ARAP (250) is a top-level node with two children, 251 and 252.
        /// </summary>
        public static readonly KontenKategorie ARAP = new KontenKategorie(250, Sprachtools.Translate("Aktive Rechnungsabgrenzungsposten"), 250);

        public static readonly KontenKategorie ARAP_Disagio = new KontenKategorie(251, Sprachtools.Translate("Disagio"), 250);

        public static readonly KontenKategorie ARAP_Sonstige = new KontenKategorie(252, Sprachtools.Translate("Sonstige"), 250);

        public static readonly KontenKategorie Kapital = new KontenKategorie(300, Sprachtools.Translate("Kapital"), 300);

        public static readonly KontenKategorie Kapital_GezeichnetesKapital = new KontenKategorie(301, Sprachtools.Translate("Gezeichnetes Kapital"), 300);

        public static readonly KontenKategorie Kapital_GesetzlicheRücklagen = new KontenKategorie(302, Sprachtools.Translate("Gesetzliche Rücklagen"), 300);

        public static readonly KontenKategorie Kapital_FreieRücklagen = new KontenKategorie(303, Sprachtools.Translate("Freie Rücklagen"), 300);

        public static readonly KontenKategorie Kapital_Gewinnrücklagen = new KontenKategorie(304, Sprachtools.Translate("Gewinnrücklagen"), 300);

        public static readonly KontenKategorie Kapital_GewinnUndVerlustvortrag = new KontenKategorie(305, Sprachtools.Translate("Gewinn- und Verlustvortrag"), 300);

        public static readonly KontenKategorie Erträge = new KontenKategorie(400, Sprachtools.Translate("Erträge"), 400);

        public static readonly KontenKategorie Erträge_Umsatzerlöse = new KontenKategorie(401, Sprachtools.Translate("Umsatzerlöse"), 400);

        public static readonly KontenKategorie Erträge_Bestandsveränderungen = new KontenKategorie(402, Sprachtools.Translate("Bestandsveränderungen"), 400);

        public static readonly KontenKategorie Erträge_Eigenleistungen = new KontenKategorie(403, Sprachtools.Translate("Andere aktivierte Eigenleistungen"), 400);

        public static readonly KontenKategorie Erträge_Sonstige = new KontenKategorie(404, Sprachtools.Translate("Sonstige betriebliche Erträge"), 400);

        public static readonly KontenKategorie Erträge_Wertpapiere = new KontenKategorie(405, Sprachtools.Translate("Aus anderen Wertpapieren und Ausleihungen des FAVs"), 400);

        public static readonly KontenKategorie Erträge_Zinserträge = new KontenKategorie(406, Sprachtools.Translate("Zinserträge"), 400);

        public static readonly KontenKategorie Erträge_AußerordentlicheErträge = new KontenKategorie(407, Sprachtools.Translate("Außerordentliche Erträge"), 400);

        public static readonly KontenKategorie Erträge_PeriodenfremdeErträge = new KontenKategorie(408, Sprachtools.Translate("Periodenfremde Erträge"), 400);

        /// <summary>
        /// Top-level node 500 with children 501 to 508.
        /// </summary>
        public static readonly KontenKategorie Aufwendungen = new KontenKategorie(500, Sprachtools.Translate("Aufwendungen"), 500);

        public static readonly KontenKategorie Aufwendungen_Materialaufwand = new KontenKategorie(501, Sprachtools.Translate("Materialaufwand"), 500);

        public static readonly KontenKategorie Aufwendungen_Personalaufwand = new KontenKategorie(502, Sprachtools.Translate("Personalaufwand"), 500);

        public static readonly KontenKategorie Aufwendungen_Sonstige = new KontenKategorie(503, Sprachtools.Translate("Sonstige"), 500);

        public static readonly KontenKategorie Aufwendungen_Zinsen = new KontenKategorie(504, Sprachtools.Translate("Zinsen"), 500);

        public static readonly KontenKategorie Aufwendungen_betrieblicheSteuern = new KontenKategorie(505, Sprachtools.Translate("Betriebliche Steuern"), 500);

        public static readonly KontenKategorie Aufwendungen_AußerordentlicheAufwendung = new KontenKategorie(506, Sprachtools.Translate("Außerordentliche Aufwendungen"), 500);

        public static readonly KontenKategorie Aufwendungen_PeriodenfremdeAufwendung = new KontenKategorie(507, Sprachtools.Translate("Periodenfremde Aufwendungen"), 500);

        public static readonly KontenKategorie Aufwendungen_Verlustübernahme = new KontenKategorie(508, Sprachtools.Translate("Aufwendungen aus Verlustübernahme"), 500);

        public static readonly KontenKategorie Abschreibungen = new KontenKategorie(600, Sprachtools.Translate("Abschreibungen"), 600);

        public static readonly KontenKategorie Abschreibungen_Sachanlagen = new KontenKategorie(601, Sprachtools.Translate("Immat.Vermögensgegenstände und Sachanlagen"), 600);

        public static readonly KontenKategorie Abschreibungen_Umlaufvermögen = new KontenKategorie(602, Sprachtools.Translate("Umlaufvermögen"), 600);

        public static readonly KontenKategorie Abschreibungen_Finanzanlagen = new KontenKategorie(603, Sprachtools.Translate("Finanzanlagen"), 600);

        public static readonly KontenKategorie Abschreibungen_Außerplanmäßige = new KontenKategorie(604, Sprachtools.Translate("Außerplanmäßige Abschreibungen"), 600);

        public static readonly KontenKategorie Abschreibungen_Steuerliche = new KontenKategorie(605, Sprachtools.Translate("Steuerliche Abschreibungen"), 600);

        public static readonly KontenKategorie Rückstellungen = new KontenKategorie(700, Sprachtools.Translate("Rückstellungen"), 700);

        public static readonly KontenKategorie Rückstellungen_Pensionsrückstellungen = new KontenKategorie(701, Sprachtools.Translate("Pensionsrückstellungen"), 700);

        public static readonly KontenKategorie Rückstellungen_Steuerrückstellungen = new KontenKategorie(702, Sprachtools.Translate("Steuerrückstellungen"), 700);

        public static readonly KontenKategorie Rückstellungen_Sonstige = new KontenKategorie(703, Sprachtools.Translate("Sonstige"), 700);

        public static readonly KontenKategorie Verbindlichkeiten = new KontenKategorie(800, Sprachtools.Translate("Verbindlichkeiten"), 800);

        public static readonly KontenKategorie Verbindlichkeiten_LaufzeitBis1Jahr = new KontenKategorie(801, Sprachtools.Translate("Verbindlichkeiten (Laufzeit bis 1 Jahr)"), 800);

        public static readonly KontenKategorie Verbindlichkeiten_Laufzeit1Bis5Jahre = new KontenKategorie(802, Sprachtools.Translate("Verbindlichkeiten (Laufzeit 1 bis 5 Jahre)"), 800);

        public static readonly KontenKategorie Verbindlichkeiten_LaufzeitÜber5Jahre = new KontenKategorie(803, Sprachtools.Translate("Verbindlichkeiten (Laufzeit über 5 Jahre)"), 800);

        /// <summary>
        /// Umsatzsteuer (804) is filed under Verbindlichkeiten (800), so its full label is
        /// "Verbindlichkeiten / Umsatzsteuer".
        /// </summary>
        public static readonly KontenKategorie Umsatzsteuer = new KontenKategorie(804, Sprachtools.Translate("Umsatzsteuer"), 800);

        /// <summary>
        /// From here to the end, every entry is its own parent and has no children in this list.
        /// </summary>
        public static readonly KontenKategorie PRAP = new KontenKategorie(900, Sprachtools.Translate("Passive Rechnungsabgrenzungsposten"), 900);

        public static readonly KontenKategorie Saldovortrag = new KontenKategorie(1000, Sprachtools.Translate("Saldovortrag"), 1000);

        public static readonly KontenKategorie Interimskonto = new KontenKategorie(1100, Sprachtools.Translate("Interimskonten"), 1100);

        public static readonly KontenKategorie Privatkonten = new KontenKategorie(1200, Sprachtools.Translate("Privatkonten"), 1200);
    }

    /// <summary>
    /// Account types with IDs 0 to 3. ID 0 is always S and ID 3 is a single space, while IDs 1 and
    /// 2 take letters that depend on the configured KennzeichenEinstellung.
    /// </summary>
    public class KontoArt : EnumWrapper
    {
        /// <summary>
        /// Returns K under DebitorKreditor and L otherwise, both passed through TranslateDom. When
        /// User.Current is null, the &amp;&amp; skips the parameter lookup and falls through to L.
        /// An ApplicationException from the lookup yields an empty string.
        /// </summary>
        private static string FibuKennzeichenLieferant
        {
            get
            {
                try
                {
                    // GetFibuParameter is only reached with a non-null user, because the left
                    // operand short-circuits.
                    if (User.Current != null && FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(User.Current).KennzeichenEinstellung == KennzeichenEinstellung.DebitorKreditor)
                    {
                        return Sprachtools.TranslateDom(Domain.fibu, "K");
                    }
                    else
                    {
                        return Sprachtools.TranslateDom(Domain.Fibu, "L");
                    }
                }
                catch (System.ApplicationException)
                {
                    // Ex kommt vor wenn Aufruf aus Rechnungsausgang Designer kommt, da gibt es noch keinen User
                    return "";
                }
            }
        }

        /// <summary>
        /// Counterpart of the supplier property: D under DebitorKreditor and K otherwise, including
        /// when there is no user, or empty on ApplicationException. Within either setting, the
        /// customer and supplier letters differ (D/K or K/L), and both properties have to change
        /// together to keep it that way.
        /// </summary>
        private static string FibuKennzeichenKunde
        {
            get
            {
                try
                {
                    if (User.Current != null && FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(User.Current).KennzeichenEinstellung == KennzeichenEinstellung.DebitorKreditor)
                    {
                        return Sprachtools.TranslateDom(Domain.fibu, "D");
                    }
                    else
                    {
                        return Sprachtools.TranslateDom(Domain.Fibu, "K");
                    }
                }
                catch (System.ApplicationException)
                {
                    // Ex kommt vor wenn Aufruf aus Rechnungsausgang Designer kommt, da gibt es noch keinen User
                    return "";

                }
            }
        }

        /// <summary>
        /// Private, so the four static fields are the only KontoArt instances.
        /// </summary>
        private KontoArt(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static KontoArt GetByID(int Val)
        {
            return (KontoArt)EnumWrapper.GetByID(typeof(KontoArt), Val);
        }

        public static KontoArt[] GetValues()
        {
            return (KontoArt[])EnumWrapper.GetValues(typeof(KontoArt));
        }

        /// <summary>
        /// S does not depend on the setting, so it is translated directly without a user lookup.
        /// </summary>
        public static readonly KontoArt Sachkonto = new KontoArt(0, Sprachtools.TranslateDom(Domain.Fibu, "S"));

        /// <summary>
        /// These static properties are read once, when KontoArt is first initialized. The Kunde and
        /// Lieferant labels therefore keep the user and setting in effect at that moment, and a
        /// later login or settings change does not update them.
        /// </summary>
        public static readonly KontoArt Kunde = new KontoArt(1, FibuKennzeichenKunde);

        public static readonly KontoArt Lieferant = new KontoArt(2, FibuKennzeichenLieferant);

        /// <summary>
        /// ID 3 has a single space as its label rather than a letter.
        /// </summary>
        public static readonly KontoArt Kein = new KontoArt(3, " ");
    }

    /// <summary>
    /// Account functions: IDs 0 to 5 and then 99, so the IDs do not form a contiguous range and
    /// code must not derive values by counting.
    /// </summary>
    public class KontoFunktion : EnumWrapper
    {
        private KontoFunktion(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static KontoFunktion GetByID(int Val)
        {
            return (KontoFunktion)EnumWrapper.GetByID(typeof(KontoFunktion), Val);
        }

        public static KontoFunktion[] GetValues()
        {
            return (KontoFunktion[])EnumWrapper.GetValues(typeof(KontoFunktion));
        }

        public static readonly KontoFunktion KeineUmsatzbuchung = new KontoFunktion(0, Sprachtools.Translate("Keine Umsatzbuchung"));

        public static readonly KontoFunktion Mehrwertst = new KontoFunktion(1, Sprachtools.Translate("Mit Mehrwertsteuer"));

        public static readonly KontoFunktion Vorst = new KontoFunktion(2, Sprachtools.Translate("Mit Vorsteuer"));

        public static readonly KontoFunktion Geldkonto = new KontoFunktion(3, Sprachtools.Translate("Geldkonto"));

        public static readonly KontoFunktion Sammelkonto = new KontoFunktion(4, Sprachtools.Translate("Sammelkonto"));

        public static readonly KontoFunktion Quellensteuer = new KontoFunktion(5, Sprachtools.Translate("Quellensteuer"));

        /// <summary>
        /// Stored value is 99, not 6; GetByID(6) does not return this instance.
        /// </summary>
        public static readonly KontoFunktion Personkonto = new KontoFunktion(99, Sprachtools.Translate("Personenkonto"));
    }
}

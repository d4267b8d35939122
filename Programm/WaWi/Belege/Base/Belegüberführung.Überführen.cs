using System.Collections.Generic;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.FiBuEinrichtung;
using WaWi.Belege.Interfaces;
using WaWi.MehrwertsteuerUmstellung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Der Ablauf der Überführung: Komplettüberführung in einen neuen Beleg, Überführung in einen vorhandenen Beleg,
    /// Abruf aus einer Rahmenbestellung und die Steuerschlüssel-Umstellung bei einer Mehrwertsteueränderung.
    /// </summary>
    public partial class Belegüberführung
    {
        /// <summary>
        /// Erlaubt, eine Bestellung ohne Wareneingang direkt in eine Rechnung zu überführen (Vertragsabrechnung).
        /// </summary>
        public bool DirektüberführungBestellungInRechnungZulassen { get; set; }

        private readonly List<IBeleg> erzeugteBelege = new List<IBeleg>();

        /// <summary>
        /// Die Belege, die diese Überführung neu angelegt hat, in der Reihenfolge ihrer Erzeugung.
        /// </summary>
        public IBeleg[] ErzeugteBelege => erzeugteBelege.ToArray();

        /// <summary>
        /// Überführt den ganzen <paramref name="QuellBeleg"/> in einen neuen Beleg vom Typ <paramref name="ZielBelegTyp"/>.
        /// Ohne Geschäftspartner oder ohne Positionen im Quellbeleg, oder wenn keine Menge mehr offen ist, entsteht
        /// kein Beleg (null). Der neue Beleg ist gespeichert und bleibt im Bearbeitungsmodus.
        /// </summary>
        /// <param name="VertragsPeriode">Bei Verträgen die aktuelle Periode (die Positionen der nächsten werden
        /// überführt); -1 ohne Vertrag.</param>
        public BelegBase Komplettüberführung(Form Parent, IBeleg QuellBeleg, BelegTyp ZielBelegTyp, bool NurAbgeschlosseneBelegeÜberführbar,
            BelegController Belegcontroller, Token Token, int VertragsPeriode = -1)
        {
            if (QuellBeleg == null || QuellBeleg.Geschäftspartner == null || QuellBeleg.Positionen.Count == 0)
                return null;
            if (NurAbgeschlosseneBelegeÜberführbar && !QuellBeleg.Abgeschlossen
                && !(BelegTypen.IstHauptbeleg(ZielBelegTyp) && BelegTypen.IstHauptbeleg(QuellBeleg.BelegTyp)))
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Überführung von nicht abgeschlossenen Belegen ist nicht zulässig."));

            BelegBase ziel = (Belegcontroller ?? BelegController.CreateBelegControllerWeak()).Erzeuge_Beleg(ZielBelegTyp, Token);
            // Der Zielbeleg ist mit seiner Nummer schon gespeichert; überführt die Überführung nichts oder wird sie
            // abgewiesen, wird er wieder gelöscht (wie Vertrag.PeriodeAbschließen die erzeugten Belege löscht).
            bool überführt = false;
            try
            {
                überführt = ÜberführungStarten(Parent, QuellBeleg, ÜberführungsTyp.Komplettüberführung, ziel, false, Belegcontroller, Token, VertragsPeriode);
            }
            finally
            {
                if (!überführt)
                    ziel.Delete();
            }
            if (!überführt)
                return null;
            ziel.Save();
            erzeugteBelege.Add(ziel);
            return ziel;
        }

        /// <summary>
        /// Überführt die Positionen des <paramref name="QuellBeleg"/> (Text- und Artikelpositionen in ihrer Reihenfolge,
        /// Artikel mit ihrer offenen Menge) in den <paramref name="ZielBeleg"/>; der Zielbeleg übernimmt dabei den Kopf
        /// (<see cref="BelegBase.InitBelegÜberführung"/>). Gibt true zurück, wenn mindestens eine Artikelposition überführt
        /// wurde. Gespeichert wird der Zielbeleg vom Aufrufer.
        /// </summary>
        public bool ÜberführungStarten(Form Parent, IBeleg QuellBeleg, ÜberführungsTyp Typ, IBeleg ZielBeleg, bool Belegübernahme,
            BelegController Belegcontroller, Token Token, int VertragsPeriode = -1)
        {
            if (QuellBeleg == null || ZielBeleg == null)
                return false;
            if (!DirektüberführungBestellungInRechnungZulassen && QuellBeleg.BelegTyp == BelegTyp.Bestellung && BelegTypen.IstRechnungsbeleg(ZielBeleg.BelegTyp))
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Eine Bestellung kann nicht direkt in eine Rechnung überführt werden."));

            ZielBeleg.InitBelegÜberführung(QuellBeleg, null, QuellBeleg.HauptBelege, this, Belegübernahme);
            BelegBase ziel = (BelegBase)ZielBeleg;
            // Bei Verträgen gehören die überführten Positionen zur nächsten Periode; Positionen anderer Perioden bleiben.
            int periode = VertragsPeriode >= 0 ? VertragsPeriode + 1 : -1;
            bool überführt = false;
            foreach (IPosition pos in QuellBeleg.Positionen.ToCloneArray())
            {
                if (periode > 0 && pos.VertragsPeriode > 0 && pos.VertragsPeriode != periode)
                    continue;
                IPosition neu = null;
                if (pos is IArtikelPosition apos)
                {
                    if (apos.PositionsTyp == PositionsTyp.Unterposition)
                        continue;
                    decimal menge = OffeneMenge(apos, ZielBeleg.BelegTyp);
                    if (menge <= 0)
                        continue;
                    neu = ziel.ArtikelPositionsÜberführung(apos, menge);
                    überführt |= neu != null;
                }
                else if (pos is ITextPosition tpos)
                {
                    neu = ziel.TextPositionsÜberführung(tpos);
                }
                if (neu != null && periode > 0)
                    neu.VertragsPeriode = periode;
            }
            return überführt;
        }

        /// <summary>
        /// Noch zu überführende Menge einer Position: in eine Rechnung die noch nicht berechnete Menge, sonst die noch nicht
        /// abgerufene.
        /// </summary>
        private static decimal OffeneMenge(IArtikelPosition Pos, BelegTyp ZielBelegTyp)
        {
            if (BelegTypen.IstRechnungsbeleg(ZielBelegTyp))
                return Pos.Menge - Pos.InRechnung;
            if (Pos is BasisArtikelPosition bap)
                return bap.ÜberführbareMenge;
            if (Pos is FolgeArtikelPosition fap)
                return fap.ÜberführbareMenge;
            return Pos.Menge;
        }

        /// <summary>
        /// Ruft die Menge für einen Artikel aus einer offenen Rahmenbestellung des Lieferanten ab: die erste Position
        /// dieses Artikels, deren offene Menge reicht, wird mit <paramref name="Menge"/> in den <paramref name="Beleg"/>
        /// überführt. false, wenn es keine solche Rahmenbestellung gibt (dann bestellt der Aufrufer normal).
        /// </summary>
        public static bool AbrufVerknüpfen(Form Parent, IBeleg Beleg, int LieferantID, int ArtikelID, string Artikelnummer, decimal Menge,
            BelegController Belegcontroller, PositionsTyp PositionsTyp)
        {
            if (Beleg == null || Menge <= 0 || ArtikelID == 0)
                return false;
            DbConnection dbConn = DbConnection.Current;
            object posID = dbConn.getScalar(
                "SELECT bap.BestellungArtikelPositionenID FROM bestellungartikelpositionen bap"
                + " JOIN einkaufbeleg eb ON eb.BelegID=bap.BestellungID"
                + " WHERE eb.BelegTyp=@typ AND eb.GeschaeftspartnerID=@lieferant AND bap.ArtikelID=@artikel AND bap.ePositionsTyp=@postyp"
                + " AND bap.fpMenge-bap.fpAbgerufeneMenge>=@menge ORDER BY eb.BelegID LIMIT 1",
                new Parameter("@typ", (int)BelegTyp.VorlageBelegEK), new Parameter("@lieferant", LieferantID),
                new Parameter("@artikel", ArtikelID), new Parameter("@postyp", (int)PositionsTyp), new Parameter("@menge", Menge));
            if (posID == null || posID is System.DBNull)
                return false;
            BasisArtikelPosition rahmenPosition = (Belegcontroller ?? BelegController.CreateBelegControllerWeak())
                .Lade_HauptbelegArtikelPosition(System.Convert.ToInt32(posID));
            if (rahmenPosition == null)
                return false;
            return ((BelegBase)Beleg).ArtikelPositionsÜberführung(rahmenPosition, Menge) != null;
        }

        /// <summary>Steuerschlüssel der Quellbelege, die <see cref="Mehrwertsteueränderung"/> umgestellt hat (je BelegID).</summary>
        private static readonly Dictionary<int, FiBuModul.Steuerschlüssel.Steuerschlüssel[]> umgestellteSteuerschlüssel =
            new Dictionary<int, FiBuModul.Steuerschlüssel.Steuerschlüssel[]>();

        /// <summary>
        /// Stellt vor einer Überführung die Steuerschlüssel des <paramref name="QuellBeleg"/> auf den neuen Steuersatz um,
        /// wenn er einer der <paramref name="FibuBelegTypen"/> ist, noch einen alten Satz der Mehrwertsteuerumstellung führt
        /// und der Zielbeleg am oder nach dem Umstellungsdatum liegt. true, wenn umgestellt wurde; dann stellt
        /// <see cref="MehrwertsteuerPrüfung"/> den Quellbeleg danach zurück.
        /// </summary>
        public static bool Mehrwertsteueränderung(IBeleg QuellBeleg, IBeleg ZielBeleg, BelegTyp[] FibuBelegTypen,
            Gesamtmehrwertumstellung GesamtMwStUmstellung, FiBuParameter FibuParameter)
        {
            if (QuellBeleg == null || ZielBeleg == null || GesamtMwStUmstellung?.Umstellungsdatum == null)
                return false;
            if (FibuBelegTypen != null && System.Array.IndexOf(FibuBelegTypen, QuellBeleg.BelegTyp) < 0)
                return false;
            System.DateTime datum = ZielBeleg.BelegDatum != null ? ZielBeleg.BelegDatum.Datum : System.DateTime.Today;
            if (datum.Date < GesamtMwStUmstellung.Umstellungsdatum.Datum.Date)
                return false;

            bool einkauf = BelegTypen.IstEinkaufbeleg(QuellBeleg.BelegTyp);
            var alt = QuellBeleg.Steuerschlüssel.ToArray();
            bool umgestellt = false;
            for (int i = 0; i < QuellBeleg.Steuerschlüssel.Length; i++)
            {
                var schlüssel = QuellBeleg.Steuerschlüssel[i];
                if (schlüssel == null || !GesamtMwStUmstellung.LiegtAlterBelegSteuersatzVor(schlüssel.Steuersatz))
                    continue;
                decimal neuerSatz = schlüssel.Steuersatz == GesamtMwStUmstellung.ReferenzAlterSteuersatzErmäßigt
                    ? GesamtMwStUmstellung.ReferenzNeuerSteuersatzErmäßigt : GesamtMwStUmstellung.ReferenzNeuerSteuersatzNormal;
                var neu = GesamtMwStUmstellung.Steuerschlüsselsuchen(neuerSatz, einkauf);
                if (neu == null)
                    continue;
                QuellBeleg.Steuerschlüssel[i] = neu;
                umgestellt = true;
            }
            if (umgestellt)
                umgestellteSteuerschlüssel[QuellBeleg.ID] = alt;
            return umgestellt;
        }

        /// <summary>
        /// Stellt nach der Überführung die Steuerschlüssel des <paramref name="QuellBeleg"/> zurück, die
        /// <see cref="Mehrwertsteueränderung"/> umgestellt hat, und meldet Zielbelege (<paramref name="KonvertButtons"/>),
        /// die noch einen alten Steuersatz führen.
        /// </summary>
        public static void MehrwertsteuerPrüfung(IBeleg QuellBeleg, IBeleg ZielBeleg, Gesamtmehrwertumstellung GesamtMwStUmstellung,
            FiBuParameter FibuParameter, IBeleg[] KonvertButtons)
        {
            if (QuellBeleg != null && umgestellteSteuerschlüssel.TryGetValue(QuellBeleg.ID, out var alt))
            {
                umgestellteSteuerschlüssel.Remove(QuellBeleg.ID);
                for (int i = 0; i < alt.Length && i < QuellBeleg.Steuerschlüssel.Length; i++)
                    QuellBeleg.Steuerschlüssel[i] = alt[i];
            }
            if (KonvertButtons == null || GesamtMwStUmstellung == null)
                return;
            foreach (IBeleg beleg in KonvertButtons)
            {
                if (beleg == null)
                    continue;
                foreach (var schlüssel in beleg.Steuerschlüssel.ToArray())
                    if (schlüssel != null && GesamtMwStUmstellung.LiegtAlterBelegSteuersatzVor(schlüssel.Steuersatz))
                    {
                        VerweisManager.SendMessage(Sprachtools.Translate("Der Beleg {0} enthält noch den alten Steuersatz von {1}%.",
                            beleg.VolleNummer, schlüssel.Steuersatz));
                        break;
                    }
            }
        }
    }
}

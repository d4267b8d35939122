using System;
using System.Collections.Generic;
using System.Linq;

using DatabaseLibrary.Base;

using PersonalModul.Arbeitszeiterfassung;
using PPS.Ressourcen.Meldungen;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Abwesenheit einer Ressource über einen Zeitraum: Urlaub, Krankmeldung, Fehlzeit (Personal) oder
    /// Maschinenmeldung (Maschine). Die Einsatzplanung rechnet sie in den Soll-Tag ein.
    /// </summary>
    public abstract class Abwesenheit : Datensatz
    {
        protected Abwesenheit() : base() { }

        protected Abwesenheit(int ID, bool Load = true) : base(ID, Load) { }

        public abstract AbwesenheitTyp AbwesenheitTyp { get; }

        /// <summary>Bezeichnung der Art (Urlaubsart, Krankmeldungsart, Fehlzeitart, Meldungstyp).</summary>
        public abstract string ArtBezeichnung { get; }

        public virtual RessourceTyp RessourceTyp { get; protected set; }

        public virtual int RessourceID { get; protected set; }

        public virtual DateTime VonDatum { get; set; } = DateTime.Today;

        /// <summary><see langword="null"/>: offen (nur bei Maschinenmeldungen).</summary>
        public virtual DateTime? BisDatum { get; set; }

        public string Bemerkungen { get; set; }

        public DateTime Erstellungsdatum { get; protected set; } = DateTime.Today;

        /// <summary>Speichert die Abwesenheit (neu oder geändert).</summary>
        public void Update() => Save();

        public virtual string GetZeitspanneString() => Zeitspanne.GetZeitspanneString(VonDatum, BisDatum);

        /// <summary>
        /// Einsatzplanungstage der Ressource im Zeitraum der Abwesenheit (offenes Ende: nur der erste Tag).
        /// </summary>
        protected IEnumerable<EinsatzplanungTag> GetEinsatzplanungTage(EinsatzplanungRessource Cache = null)
            => EinsatzplanungTag.Get(RessourceTyp, RessourceID, VonDatum.Date, (BisDatum ?? VonDatum).Date, Cache);

        /// <summary>
        /// Alle Abwesenheiten der Ressourcen eines Typs (oder einer Ressource), die den Zeitraum berühren.
        /// </summary>
        public static List<Abwesenheit> LoadAbwesenheiten(RessourceTyp RessourceTyp, int? RessourceID, DateTime StartDatum, DateTime EndeDatum)
        {
            var result = new List<Abwesenheit>();
            if (RessourceTyp == RessourceTyp.Mitarbeiter)
            {
                result.AddRange(Urlaub.Load(RessourceID, StartDatum, EndeDatum));
                result.AddRange(Krankmeldung.Load(RessourceID, StartDatum, EndeDatum));
                result.AddRange(Fehlzeit.Load(RessourceID, StartDatum, EndeDatum));
            }
            else if (RessourceTyp == RessourceTyp.Arbeitskraft)
            {
                result.AddRange(Urlaub.LoadAsArbeitskraft(RessourceID, StartDatum, EndeDatum));
                result.AddRange(Krankmeldung.LoadAsArbeitskraft(RessourceID, StartDatum, EndeDatum));
                result.AddRange(Fehlzeit.LoadAsArbeitskraft(RessourceID, StartDatum, EndeDatum));
            }
            else if (RessourceTyp == RessourceTyp.Maschine)
            {
                result.AddRange(Maschinenmeldung.Load(RessourceID, StartDatum, EndeDatum));
            }
            return result;
        }
    }
}

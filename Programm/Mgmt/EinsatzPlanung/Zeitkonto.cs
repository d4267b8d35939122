namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Aufsummierte Ist-Zeit
    /// </summary>
    public class Zeitkonto
    {
        #region Properties

        /// <summary>
        /// Schicht-Saldo (Soll - Abwesenheiten)
        /// </summary>
        public virtual int Schicht { get; set; }

        /// <summary>
        /// Inaktiv-Saldo (Soll - Abwesenheiten)
        /// </summary>
        public virtual int Inaktiv { get; set; }

        /// <summary>
        /// Feiertag-Saldo (Soll - Abwesenheiten)
        /// </summary>
        public virtual int Feiertag { get; set; }

        /// <summary>
        /// Abweichung Schicht negativ
        /// </summary>
        public virtual int SchichtabweichungNeg { get; set; }

        /// <summary>
        /// Abweichung Schicht positiv
        /// </summary>
        public virtual int SchichtabweichungPos { get; set; }

        /// <summary>
        /// Urlaubssaldo
        /// </summary>
        public virtual int Urlaub { get; set; }

        /// <summary>
        /// Fehlzeit entschuldigt
        /// </summary>
        public virtual int FehlzeitEntschuldigt { get; set; }

        /// <summary>
        /// Fehlzeit Stundenabbau
        /// </summary>
        public virtual int FehlzeitStundenabbau { get; set; }

        /// <summary>
        /// Krankheitsfehlzeit
        /// </summary>
        public virtual int Krankmeldung { get; set; }

        /// <summary>
        /// Anwesenheit nach Terminalbuchungen
        /// </summary>
        public virtual int Anwesenheit { get; set; }

        /// <summary>
        /// Anrechenbare Anwesenheit (Terminalbuchungen im Arbeitszeitrahmen)
        /// </summary>
        public virtual int AnwesenheitAnrechenbare { get; set; }

        /// <summary>
        /// Unterbrechung (private Zeit, nicht als Pause verbucht)
        /// </summary>
        public virtual int UnterbrechungPrivat { get; set; }


        /// <summary>
        /// Soll-Saldo laut Schichtplan
        /// </summary>
        public int Schichtplan { get => Schicht - Inaktiv - Feiertag - SchichtabweichungNeg + SchichtabweichungPos; }

        /// <summary>
        /// Abwesenheitssaldo
        /// </summary>
        public int Abwesenheiten { get => Urlaub + FehlzeitEntschuldigt + FehlzeitStundenabbau + Krankmeldung; }

        /// <summary>
        /// Soll-Saldo Gesamt
        /// </summary>
        public int Soll { get => Schichtplan - Abwesenheiten; }

        /// <summary>
        /// Ist-Saldo Gesamt
        /// </summary>
        public int Ist { get => AnwesenheitAnrechenbare - UnterbrechungPrivat; }

        /// <summary>
        /// Ist-Soll-Saldo Gesamt
        /// </summary>
        public int Differenz { get => Ist - Soll; }

        #endregion Properties
    }
}

namespace PersonalModul
{
    /// <summary>
    /// Arbeitskraft der PPS zu einem Mitarbeiter oder Leiharbeiter; das Personal lädt die Umsetzung
    /// (PPS.Ressourcen.Mitarbeiter.Arbeitskraft) über den Namen, da die PPS auf dem Personal aufbaut.
    /// </summary>
    public interface IPersonalArbeitskraft
    {
        void CreatePpsArbeitskraft(int PersonalID, PersonalTable PersonalTable);

        void DeletePpsArbeitskraft(int ArbeitskraftID);
    }
}

namespace ZephirFormSplitter
{
    /// <summary>
    /// Fensterzustand, in dem ein Profilfenster gespeichert wird (profilwindows.eProfilWindowStatus).
    /// </summary>
    public enum ProfilWindowStatus : byte
    {
        Normal = 0,
        Maximized = 1,
        Maximiert = Maximized,
    }
}

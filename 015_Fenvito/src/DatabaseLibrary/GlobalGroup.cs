namespace DatabaseLibrary
{
    /// <summary>
    /// Explicit values skip 2 and 3. New members need their own explicit numbers.
    /// </summary>
    public enum GlobalGroup
    {
        None = 0,
        Measure = 1,
        Performance = 4,
        Diagnose = 5,
        Admin = 6,
        Services = 7
    }
}

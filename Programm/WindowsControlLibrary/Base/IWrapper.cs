namespace WindowsControlLibrary.Base
{
    /// <summary>
    /// Ein Aufzählungswert mit ID und Anzeigetext (siehe <see cref="GenericEnumWrapper{T}"/>).
    /// </summary>
    public interface IWrapper
    {
        int ID { get; set; }

        string Value { get; set; }
    }
}

namespace Daten.Basis.IPC
{
    /// <summary>Ein Datensatz, der sich als Byte-Folge über die Pipe schicken lässt.</summary>
    public interface ISerialization
    {
        byte[] Serialize(bool InternalData = false);
        bool Deserialize(byte[] bytes, bool InternalData = false);
    }
}

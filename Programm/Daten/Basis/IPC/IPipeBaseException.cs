namespace Daten.Basis.IPC
{
    /// <summary>Pipe-Ausnahme, die ihren eigenen IPC-Status mitbringt (NamedPipe_KVP.Status.InspectException).</summary>
    public interface IPipeBaseException
    {
        KVP Typus { get; }
    }
}

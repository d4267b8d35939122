/*
 * Wraps a document ID of any type T, and the two implicit conversions let a bare T and the wrapper
 * be used in place of each other.
 */
namespace Daten.Basis.Dms
{
    public class DmsDocumentIdentifier<T>
    {
        public T ID { get; set; }

        public DmsDocumentIdentifier(T ID)
        {
            this.ID = ID;
        }

        public static implicit operator DmsDocumentIdentifier<T>(T ID) { return new DmsDocumentIdentifier<T>(ID); }
        public static implicit operator T(DmsDocumentIdentifier<T> ID) { return ID.ID; }
    }
}

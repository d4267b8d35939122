/*
 * Wraps a value of type T as an identifier; implicit conversions both ways let a raw T and the
 * wrapper be used interchangeably.
 */
namespace Daten.Basis.Dms
{    
    public class DmsDokumentIdentifier<T>
    {
        public DmsDokumentIdentifier(T ID)
        {
            this.ID = ID;
        }
        public T ID { get; set; }
        public static implicit operator DmsDokumentIdentifier<T>(T ID) => new DmsDokumentIdentifier<T>(ID);
        public static implicit operator T(DmsDokumentIdentifier<T> ID) => ID.ID;
    }

}

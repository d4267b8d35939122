using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Geschäftspartner.Ansprechpartner
{
    /// <summary>
    /// Container der sich serialisieren lässt und im Prinzip nur die notwendigsten Informationen speichert
    /// Beim Laden des Ansprechpartners stellt sich heraus, dass Anschrift.ID und Ansprechpartner.AnschriftID doch nicht immer gleich sind. Deshalb verliert man
    /// nach dem wieder auflaufen des Contaners die ID der anschrift
    /// </summary>
    public class AnsprechpartnerContainer
    {
        private Ansprechpartner ansprechpartner;
        private int ansprechpartnerID;

        public Anschrift Anschrift { get; set; }

        public Ansprechpartner Ansprechpartner
        {
            // The contact is loaded lazily from the stored ID on first read. An ID of 0 always
            // yields null, even if an object with ID 0 was assigned.
            get { return ansprechpartnerID != 0 ? ansprechpartner ??= new Ansprechpartner(User.Current, ansprechpartnerID) : null; }
            set
            {
                ansprechpartner = value;
                ansprechpartnerID = value is null ? 0 : value.ID;
                if (value is null)
                {
                    Anschrift = null;
                    VollName = "";
                }
                else
                {
                    // The existing address is kept when its ID already matches the contact's
                    // AnschriftID, so an address set beforehand survives reassigning the same
                    // contact.
                    if (Anschrift is null || Anschrift.ID != value.AnschriftID)
                        Anschrift = value.Anschrift;
                    VollName = value.VollName;
                }
            }
        }

        public int AnsprechpartnerID
        {
            get { return ansprechpartnerID; }
            set
            {
                // Changing the ID clears the cached contact, address and full name so none of them
                // describe the previous contact. Setting the same ID keeps them.
                if (ansprechpartnerID != value)
                {
                    ansprechpartnerID = value;
                    ansprechpartner = null;
                    Anschrift = null;
                    VollName = "";
                }
            }
        }

        public string VollName { get; set; } = "";
    }
}

/*
 * Binds vehicle pictures to the blobBild column of the fahrzeug table by FahrzeugID.
 */
using WindowsControlLibrary.Misc;

namespace Logistik.Fuhrpark
{
    public class FahrzeugImage : ZephirImage
	{
		public FahrzeugImage() : this(0)
		{
		}

        public FahrzeugImage(int ID) : base("fahrzeug", "FahrzeugID", "blobBild", ID)
		{
		}
	}
}

using DatabaseLibrary;
using FiBuModul.Sachkonto;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace FiBuModul.Base {
	/// <summary>
	/// Herstellung eines Kontos
	/// </summary>
	public abstract class KontoFactory {
		/// <summary>
		/// Konto herstellen
		/// </summary>
		/// <param name="ID">KontoID</param>
		/// <param name="KontoKennzeichen">Person oder Sachkonto?</param>
		/// <returns>das Konto</returns>
		public static IKontoInterface CreateKonto(int ID, KontoArt KontoKennzeichen) {
			// Only Sachkonto gives a ledger account; every other kind gives a personal account.
			if (KontoKennzeichen == KontoArt.Sachkonto) {
				return new SachKonto(ID);
			}
			return new PersonKonto(ID);
		}
		/// <summary>
		/// Konto herstellen
		/// </summary>
		/// <param name="User">der Benutzer</param>
		/// <param name="KontoNrID">die KontoNr</param>
		/// <param name="KontoKennzeichen">Person oder Sachkonto?</param>
		public static IKontoInterface CreateKonto(User User, int KontoNrID, KontoArt KontoKennzeichen) {
			// Unlike the overload above, personal accounts here are loaded through the given user
			// with the account kind passed on.
			if (KontoKennzeichen == KontoArt.Sachkonto)
				return new SachKonto(KontoNrID);

			return PersonKonto.PersonKontoLaden(User, KontoNrID, KontoKennzeichen);
		}
	}
}

using Daten;
using Daten.Basis.Dms;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Interfaces;

namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// Verbuchen eines WaWi-Belegs in die Finanzbuchhaltung (implementiert von BelegVerbuchen.BelegBuchung);
	/// das Kassenblatt bucht darüber eine bar oder unbar bezahlte Rechnung.
	/// </summary>
	public interface IBelegBuchung
	{
		/// <summary>Bucht einen einzelnen Beleg und legt seinen offenen Posten an.</summary>
		void VerbuchenEinzelbeleg(IBeleg AktBeleg, Token Token, IProgressDialog ProgressDialog = null);

		/// <summary>Der offene Posten, den die letzte Buchung angelegt hat.</summary>
		OffenePosten AktOffenerPosten { get; }

		/// <summary>Der DMS-Client, über den die Dokumente des Belegs verknüpft werden.</summary>
		IEcoDmsClient DmsClient { get; }
	}
}

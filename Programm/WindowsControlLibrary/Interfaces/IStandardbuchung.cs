/*
 * Posting amounts with QSt parts. QStGesamtBetrag is the only read-only amount; the other QSt
 * amounts are settable.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IStandardbuchung
	{
		decimal Betrag { get; set; }
		decimal Zahlbetrag { get; set; }

		decimal QStGesamtBetrag { get; }
		decimal QStGewinnBetrag { get; set; }
		decimal QStGwStBetrag { get; set; }
		decimal QStMwStBetrag { get; set; }
	}
}

/*
 * Asynchronous contract for the help server. Streaming hands each event to an awaited callback
 * until the token is cancelled. Both question calls take an optional k that defaults to 3 and an
 * optional conversationId that defaults to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Forms.Hilfe.Services.Models;

namespace Forms.Hilfe.Services
{
	/// <summary>Der Hilfe-Server (Fragen an die Handbücher): Status, Frage, gestreamte Antwort, Rückmeldung.</summary>
	public interface IRagService
	{
		Task<StatusAntwort> StatusPrüfen();

		Task<RagAntwort> FrageStellen(string message, int k = 3, string conversationId = null);

		Task FrageStreamen(string message, Func<RagStreamEreignis, Task> ereignisVerarbeiten, CancellationToken cancellationToken, int k = 3, string conversationId = null);

		Task<FeedbackAntwort> FeedbackSenden(FeedbackAnfrage anfrage);

		Task<FeedbackOptionen> FeedbackOptionenLaden();

		Task<QuellenAktualitätAntwort> QuellenAktualitätLaden();
	}
}

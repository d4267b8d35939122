using System;
using System.Collections.Generic;

namespace Forms.Hilfe.Services.Models
{
    /// <summary>
    /// Modell für eine Chat-Nachricht
    /// </summary>
    public class ChatNachricht
    {
        /// <summary>
        /// Zeitstempel der Nachricht
        /// </summary>
        public DateTime Zeitstempel { get; set; }

        /// <summary>
        /// Absender (Benutzer oder Sofi)
        /// </summary>
        public string Absender { get; set; }

        /// <summary>
        /// Nachrichtentext
        /// </summary>
        public string Nachricht { get; set; }

        /// <summary>
        /// Typ der Nachricht
        /// </summary>
        public NachrichtTyp Typ { get; set; }

        /// <summary>
        /// Gibt es einen Fehler bei dieser Nachricht
        /// </summary>
        public bool IstFehler { get; set; }

        /// <summary>
        /// Id der Antwort des Servers, auf die sich ein Feedback bezieht
        /// </summary>
        public string AnswerId { get; set; }

        /// <summary>
        /// Ob der Inhalt als HTML zu interpretieren ist
        /// </summary>
        public bool IstHtml { get; set; }
        /// <summary>
        /// HTML form of the message, used alongside IstHtml.
        /// </summary>
        public string HtmlInhalt { get; set; }
        public FeedbackStatus FeedbackStatus { get; set; }
        /// <summary>
        /// Source lines shown under the answer; may be null, since the constructor does not set it.
        /// </summary>
        public List<string> QuellenZeilen { get; set; }
        public bool HatQuellenBlock { get; set; }

        /// <summary>
        /// Legt eine neue Chat-Nachricht an
        /// </summary>
        /// <param name="absender">Absender der Nachricht</param>
        /// <param name="nachricht">Nachrichtentext</param>
        /// <param name="typ">Typ der Nachricht</param>
        public ChatNachricht(string absender, string nachricht, NachrichtTyp typ)
        {
            // Local time, taken when the message object is created, not when the server answered.
            Zeitstempel = DateTime.Now;
            Absender = absender;
            Nachricht = nachricht;
            Typ = typ;
            IstFehler = false;
        }

        /// <summary>
        /// Formatiert die Nachricht für die Anzeige
        /// </summary>
        /// <returns>Formatierte Nachricht</returns>
        public string HoleFormatiertNachricht()
        {
            // Every type other than Frage is labelled as the assistant; despite the variable name,
            // no time is included.
            string zeitstempel = Typ == NachrichtTyp.Frage ? "Fragender:" : "Sofi:";

            // Each part ends with a Windows line break, so messages can be concatenated directly.
            return zeitstempel + "\r\n" +
                   Nachricht + "\r\n";
        }
    }
}

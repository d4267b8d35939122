using System.Collections.Generic;

namespace PeriodenAbschluss.Umsatzsteuer
{
	/// <summary>
	/// Umsatzsteuer-Jahreserklärung eines Jahres: die Felder der Erklärung mit ihren Kennzahlen. Der Wert
	/// eines Feldes steht wie eingegeben in <see cref="UStVoranmeldungpositionen.Bezeichnung"/>; ElsterXML
	/// schreibt daraus die Nutzdaten der Jahreserklärung und die Anfragen nach dem Bescheid des Jahres.
	/// </summary>
	public class UStErklärung
	{
		private readonly List<UStVoranmeldungpositionen> uStEListPos = new List<UStVoranmeldungpositionen>();

		/// <summary>
		/// Erstellt die Erklärung für das Jahr; die Felder werden über <see cref="UStEListPos"/> eingetragen.
		/// </summary>
		public UStErklärung(int Jahr)
		{
			this.Jahr = Jahr;
		}

		/// <summary>Das Jahr, für das die Erklärung gilt.</summary>
		public int Jahr { get; }

		/// <summary>Die Felder der Erklärung (Kennzahl und Wert).</summary>
		public List<UStVoranmeldungpositionen> UStEListPos
		{
			get { return this.uStEListPos; }
		}
	}
}

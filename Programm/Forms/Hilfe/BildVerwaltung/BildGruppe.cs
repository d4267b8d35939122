namespace Forms.Hilfe.BildVerwaltung
{
	/// <summary>Die Bilderreihen der Hilfe-Figur (je eine Kleidung).</summary>
	public enum BildGruppe
	{
		JeansKleidungen,
		Kleid_Rosa,
		Kleid_Weiss,
		Punktkleid
	}
}

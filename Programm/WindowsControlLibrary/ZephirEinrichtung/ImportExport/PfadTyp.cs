namespace WindowsControlLibrary.ZephirEinrichtung.ImportExport;

/// <summary>
/// Art eines gespeicherten Pfades (importexportpfad.ePfadTyp).
/// </summary>
public enum PfadTyp
{
	Export = 0,
	Import = 1,
}

/*
 * Lists three report kinds with explicit values 0, 1 and 2.
 */
namespace WindowsControlLibrary.BugReporterDialoge
{
	public enum ReportTyp
	{
		Bug = 0,
		Vorschlag = 1,
		Server = 2
	}
}

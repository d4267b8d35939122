/*
 * Text-block search dialog exposing the selected block as RTF.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface ITextbausteinSuchDialog
	{
		string SelectedRtf { get; }
	}
}

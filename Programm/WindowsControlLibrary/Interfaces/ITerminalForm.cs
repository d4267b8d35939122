/*
 * Terminal form state: a setup-changed flag and an int for added rejection reasons.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface ITerminalForm
	{
		bool EinrichtungChanged { get; set; }

		int AusschussgrundAdded { get; set; }
	}
}

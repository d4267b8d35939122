/*
 * Business-partner form that can be given a preselected number.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IGeschäftspartnerFormular
	{
		void VorauswahlSetzen(string Nummer);
	}
}

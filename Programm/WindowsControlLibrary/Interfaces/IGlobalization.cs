/*
 * Single hook, InitializeTranslate, through which implementers set up translation.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IGlobalization
	{
		void InitializeTranslate();
    }
}

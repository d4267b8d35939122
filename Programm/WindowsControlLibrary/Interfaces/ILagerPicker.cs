namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Summary description for ILagerPicker.
	/// </summary>
	public interface ILagerPicker
	{
		/// <summary>
		/// Area and place ID identify a stock location.
		/// </summary>
		int LagerBereichID { get; set; }
		int LagerPlatzID { get; set; }
	}
}

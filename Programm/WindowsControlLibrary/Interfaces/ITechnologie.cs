using System;
using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{	
	/// <summary>
	/// Schnittstelle, von welcher sich die Implementation der Technologie-Eigenschaften ableitet (von WindowsControlLibrary.SpecialControls.Technologie.TechnologieCore).
	/// </summary>
	public interface ITechnologie		
	{
		bool AktiviereEditiermodus();
	}

	/// <summary>
	/// Disposable dialog; dispose after showing.
	/// </summary>
	public interface ITechnologieEditForm : IDisposable
	{
		DialogResult ShowDialog();
		DialogResult ShowDialog(IWin32Window Owner);
	}

	/// <summary>
	/// IsNew tells an unsaved position.
	/// </summary>
	public interface ITechnologiePosition : ICustomizedRecord
	{
		bool IsNew { get; }
		int ID { get; }
	}
}

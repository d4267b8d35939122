/*
 * Disposable import dialog for a parts list passed as object, shown with or without an owner
 * window.
 */
using System;

namespace WindowsControlLibrary.Interfaces
{
	public interface IImportDialog : IDisposable
	{
		object Stückliste { get; set; }	
		
		System.Windows.Forms.DialogResult ShowDialog();
		System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window Owner);		
	}
}

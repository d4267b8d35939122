/*
 * Panel that fills with a project's documents, raises BelegSelected and returns the chosen ID.
 */
using System;

namespace WindowsControlLibrary.Interfaces
{
	public interface IBelegInfoPanel
	{
		void FülleProjektBelege(int ProjektID);
		int LadeBelegID();		

		event EventHandler BelegSelected;	
	}
}

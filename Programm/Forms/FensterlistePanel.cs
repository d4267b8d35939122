using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Forms
{
	/// <summary>
	/// Fensterliste am Rand des Hauptfensters; sie hält auch das Fenster des pCon-Warenkorbs (pCon.basket, eine
	/// Webanwendung in einer eingebetteten Webansicht). Eine eingebettete Webansicht gibt es unter diesem System
	/// nicht: der Warenkorb gilt als nicht erreichbar und wird nicht initialisiert.
	/// </summary>
	public class FensterlistePanel : Panel
	{
		/// <summary>true, sobald die Webansicht des Warenkorbs bereit ist.</summary>
		public bool pConInitialized { get; private set; }

		/// <summary>Das offene Warenkorb-Fenster, sonst null.</summary>
		public Form pConBasketFormular { get; private set; }

		/// <summary>
		/// Prüft, ob der Warenkorb erreichbar ist; ohne eingebettete Webansicht ist er es nicht.
		/// </summary>
		public Task<bool> CheckObBasketErreichbarAsync()
		{
			return Task.FromResult(false);
		}

		/// <summary>
		/// Richtet die Webansicht des Warenkorbs ein; ohne eingebettete Webansicht bleibt pConInitialized false.
		/// </summary>
		public void InitBasketWebview()
		{
			pConInitialized = false;
		}

		/// <summary>
		/// Sichert die Sitzungswerte des Warenkorbs; ohne Webansicht gibt es keine Sitzung zu sichern.
		/// </summary>
		public void SaveBasketSessionValues()
		{
		}

		/// <summary>
		/// Klick auf den Warenkorb-Eintrag der Fensterliste: bringt das Warenkorb-Fenster nach vorn.
		/// </summary>
		public void laPConBasket_Click(object sender, EventArgs e)
		{
			if (pConBasketFormular != null && !pConBasketFormular.IsDisposed)
				pConBasketFormular.Activate();
		}
	}
}

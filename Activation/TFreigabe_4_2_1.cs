using System;
using System.Windows.Forms;

namespace nsBELLATIA.nsActivation.nsForms
{
	/// <summary>
	/// Seite 4_2_1: erzeugt die Freigabeanfrage-Datei
	/// </summary>
	public class TFreigabe_4_2_1 : TActivation_4_2_0
	{
		public TFreigabe_4_2_1() : base("Freigabeanfrage-Datei erzeugen")
		{
		}

		public void Process()
		{
			Ausfuehren(delegate
				{
					//der Lizenz-Container (und sein Ordner, aus dem die Hardware-ID entsteht) muss bestehen
					TStartup.OpenContainerWithoutProduct();
					// The request is written to the file chosen on the previous page. A failure
					// shows the failure text with its messages.
					TStartup.CreateActivationManager().GenerateRequest(TStartup.fdDaten.FileName);
				},
				"Die Freigabeanfrage-Datei [" + TStartup.fdDaten.FileName + "] wurde erzeugt. Senden Sie diese Datei an Ihren Lieferanten.",
				"Die Freigabeanfrage-Datei konnte nicht erzeugt werden.");
		}
	}
}

/*
 * Reads the response file named in TStartup.fdDaten into the license container. First it finds out
 * whether the container already holds a product, then an activation manager processes the file
 * inside an Open/Close pair.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using nsBELLATIA.nsFramework.ns35.nsLicenseManagement;

namespace nsBELLATIA.nsActivation.nsForms
{
	/// <summary>
	/// Seite 4_2_2: liest die Freigabeantwort-Datei in den Lizenz-Container ein
	/// </summary>
	public class TActivation_4_2_2 : TActivation_4_2_0
	{
		public TActivation_4_2_2() : base("Freigabeantwort-Datei einlesen")
		{
		}

		public void Process()
		{
			// The two message strings are built when Process is called, from the FileName in
			// effect at that moment.
			Ausfuehren(delegate
				{
					bool bOhneProdukt = TStartup.OpenContainerWithoutProduct();
					TActivationManager amManager = TStartup.CreateActivationManager();
					amManager.Open();
					try
					{
						//ein neuer Container erhält zuerst das Produkt
						if (bOhneProdukt)
						{
							amManager.Reset(ConfigurationManager.AppSettings["ProductID"], ConfigurationManager.AppSettings["ProductVersion"]);
						}
						amManager.ProcessResponse(TStartup.fdDaten.FileName);
					}
					finally
					{
						// Close runs even when ProcessResponse throws. The exception then reaches
						// Ausfuehren, which shows the error text.
						amManager.Close();
					}
				},
				"Die Freigabeantwort-Datei [" + TStartup.fdDaten.FileName + "] wurde eingelesen. Das Produkt ist freigegeben.",
				"Die Freigabeantwort-Datei konnte nicht eingelesen werden.");
		}
	}
}

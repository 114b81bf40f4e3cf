using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns35.nsLicenseManagement;

namespace nsBELLATIA.nsActivation.nsForms
{
	/// <summary>
	/// Startet den Assistenten zur Produktfreigabe
	/// </summary>
	public class TStartup
	{
		public static TFormularDaten ffdDaten = new TFormularDaten();
		public static TFreigabeDaten fdDaten = new TFreigabeDaten();
		public static Hashtable htForms = new Hashtable();

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// Handles exceptions raised on the UI thread, for example in form event handlers, with
			// the "Default Policy". It is attached before Application.Run so that it covers the
			// whole wizard.
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
			{
				TExceptionPolicy.HandleException(e.Exception, "Default Policy");
			};
			Application.Run(CreateForms());
		}

		/// <summary>
		/// Erzeugt die Seiten des Assistenten und liefert die Hauptseite
		/// </summary>
		public static Form CreateForms()
		{
			// htForms is static, so it is cleared first. A repeated call then replaces the pages
			// of an earlier call instead of mixing with them.
			htForms.Clear();
			TActivation_2_2_0 frmStart = new TActivation_2_2_0();
			// The start page is stored under two keys. Looking up "frm_0_0_0" or "frm_2_2_0"
			// returns the same instance.
			htForms["frm_0_0_0"] = frmStart;
			htForms["frm_2_2_0"] = frmStart;
			htForms["frm_3_2_1"] = new TActivation_3_2_1();
			htForms["frm_3_2_2"] = new TActivation_3_2_2();
			htForms["frm_4_2_1"] = new TFreigabe_4_2_1();
			htForms["frm_4_2_2"] = new TActivation_4_2_2();
			return frmStart;
		}

		/// <summary>
		/// Erzeugt den Freigabe-Manager mit den Produkteinstellungen aus der App.config
		/// </summary>
		public static TActivationManager CreateActivationManager()
		{
			// fdDaten.DeliveryID is read when this is called, so the manager has to be created
			// after the user has entered it. Every other value is read from App.config.
			return new TActivationManager(
				GetStoreType(),
				ConfigurationManager.AppSettings["LicenseConnection"],
				ConfigurationManager.AppSettings["ProductID"],
				ConfigurationManager.AppSettings["ProductVersion"],
				ConfigurationManager.AppSettings["ApplicationName"],
				fdDaten.DeliveryID,
				ConfigurationManager.AppSettings["Namespace"],
				ConfigurationManager.AppSettings["SchemaLocation"],
				ConfigurationManager.AppSettings["Corporation"]);
		}

		/// <summary>
		/// Öffnet den Lizenz-Container (ein neuer wird dabei angelegt) und liefert, ob er noch kein Produkt hält
		/// </summary>
		public static bool OpenContainerWithoutProduct()
		{
			TLicenseInfo liInfo = new TLicenseInfo(GetStoreType(), ConfigurationManager.AppSettings["LicenseConnection"]);
			// Open is outside the try, so Close only runs once Open has succeeded. It then also
			// runs when reading the container throws.
			liInfo.Open();
			try
			{
				return liInfo.GetLicenseContainer().Product.IsEmpty;
			}
			finally
			{
				liInfo.Close();
			}
		}

		/// <summary>
		/// Art des Lizenz-Containers (App.config)
		/// </summary>
		public static TLicenseContainerStoreType GetStoreType()
		{
			// A missing StoreType throws ArgumentNullException, and a name that is no member
			// throws ArgumentException. The name is matched case-sensitively.
			return (TLicenseContainerStoreType)Enum.Parse(typeof(TLicenseContainerStoreType), ConfigurationManager.AppSettings["StoreType"]);
		}

		/// <summary>
		/// Text einer Exception mit allen inneren Exceptions
		/// </summary>
		public static string GetMessages(Exception AException)
		{
			string sText = "";
			// Messages go from the outermost exception inward, each followed by CRLF. An outer "A"
			// wrapping "B" gives "A\r\nB\r\n", and null gives "".
			for (Exception e = AException; e != null; e = e.InnerException)
			{
				sText += e.Message + "\r\n";
			}
			return sText;
		}
	}

	/// <summary>
	/// Produktdaten der Formulare (App.config)
	/// </summary>
	public class TFormularDaten
	{
		public string getDialogText()
		{
			return ConfigurationManager.AppSettings["DialogText"];
		}

		public Color getProductColor()
		{
			// ColorTranslator.FromHtml takes "#RRGGBB" or a known colour name.
			return ColorTranslator.FromHtml(ConfigurationManager.AppSettings["ProductColor"]);
		}

		public Image getProductImage()
		{
			string sFile = ConfigurationManager.AppSettings["ProductImage"];
			if (String.IsNullOrEmpty(sFile))
			{
				return null;
			}
			// The path is taken relative to the application directory, not the working directory.
			// Image.FromFile keeps the file locked until the image is disposed.
			return Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sFile));
		}

		public bool checkLizenznummer(string ALizenznummer)
		{
			// The pattern matches anywhere in the number unless it is anchored with ^ and $. A
			// null number throws.
			return Regex.IsMatch(ALizenznummer, ConfigurationManager.AppSettings["LicenseNumberFormat"]);
		}
	}

	/// <summary>
	/// Eingaben des Benutzers
	/// </summary>
	public class TFreigabeDaten
	{
		public string DeliveryID = "";
		public string FileName = "";
	}
}

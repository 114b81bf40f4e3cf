/*
 * Start page of the wizard: the user chooses between creating a request file and reading a
 * response file. Weiter fetches the matching next page from TStartup.htForms, places it at this
 * page's position, shows it and hides this page.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace nsBELLATIA.nsActivation.nsForms
{
	/// <summary>
	/// Startseite des Assistenten (frm_0_0_0, frm_2_2_0): Auswahl Freigabeanfrage oder Freigabeantwort
	/// </summary>
	public class TActivation_2_2_0 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbAnfrage;
		private System.Windows.Forms.RadioButton rbAntwort;
		private System.Windows.Forms.Button bWeiter;
		private System.Windows.Forms.Button bAbbrechen;

		public TActivation_2_2_0()
		{
			InitializeComponent();

			// The window title and the header colour are read from App.config through
			// TFormularDaten.
			Text = TStartup.ffdDaten.getDialogText();
			pTop.BackColor = TStartup.ffdDaten.getProductColor();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pTop = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.rbAnfrage = new System.Windows.Forms.RadioButton();
			this.rbAntwort = new System.Windows.Forms.RadioButton();
			this.bWeiter = new System.Windows.Forms.Button();
			this.bAbbrechen = new System.Windows.Forms.Button();
			this.pTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// pTop
			// 
			this.pTop.Controls.Add(this.label1);
			this.pTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pTop.Size = new System.Drawing.Size(504, 72);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(32, 16);
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.Text = "Produktfreigabe";
			// 
			// rbAnfrage
			// 
			this.rbAnfrage.Checked = true;
			this.rbAnfrage.Location = new System.Drawing.Point(56, 112);
			this.rbAnfrage.Size = new System.Drawing.Size(336, 24);
			this.rbAnfrage.Text = "Freigabeanfrage-Datei erzeugen";
			// 
			// rbAntwort
			// 
			this.rbAntwort.Location = new System.Drawing.Point(56, 152);
			this.rbAntwort.Size = new System.Drawing.Size(336, 24);
			this.rbAntwort.Text = "Freigabeantwort-Datei einlesen";
			// 
			// bWeiter
			// 
			this.bWeiter.Location = new System.Drawing.Point(312, 325);
			this.bWeiter.Size = new System.Drawing.Size(80, 24);
			this.bWeiter.Text = "Weiter >";
			this.bWeiter.Click += new System.EventHandler(this.bWeiter_Click);
			// 
			// bAbbrechen
			// 
			this.bAbbrechen.Location = new System.Drawing.Point(416, 325);
			this.bAbbrechen.Size = new System.Drawing.Size(80, 24);
			this.bAbbrechen.Text = "Abbrechen";
			this.bAbbrechen.Click += new System.EventHandler(this.bAbbrechen_Click);
			// 
			// TActivation_2_2_0
			// 
			this.AcceptButton = this.bWeiter;
			this.CancelButton = this.bAbbrechen;
			this.ClientSize = new System.Drawing.Size(504, 365);
			this.Controls.Add(this.rbAnfrage);
			this.Controls.Add(this.rbAntwort);
			this.Controls.Add(this.bWeiter);
			this.Controls.Add(this.bAbbrechen);
			this.Controls.Add(this.pTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TActivation_2_2_0";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void bWeiter_Click(object sender, System.EventArgs e)
		{
			// rbAnfrage starts out checked, so Weiter leads to frm_3_2_1 unless the user picks the
			// other option, which leads to frm_3_2_2.
			Form frm = (Form)TStartup.htForms[rbAnfrage.Checked ? "frm_3_2_1" : "frm_3_2_2"];
			frm.Location = this.Location;
			frm.Show();
			this.Hide();
		}

		/// <summary>
		/// frm_0_0_0 is this same form, the one CreateForms hands to Application.Run, so closing it
		/// ends the whole wizard.
		/// </summary>
		private void bAbbrechen_Click(object sender, System.EventArgs e)
		{
			((Form) TStartup.htForms["frm_0_0_0"]).Close();
		}
	}
}

/*
 * Lets the user pick an existing release response file, stores its path in
 * TStartup.fdDaten.FileName and hands over to the page registered as "frm_4_2_2", calling its
 * Process after showing it. Pages are fetched from TStartup.htForms by key, and each switch copies
 * this form's Location so the wizard stays in place. Header colour, image and title come from
 * TStartup.ffdDaten at construction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace nsBELLATIA.nsActivation.nsForms
{
	public class TActivation_3_2_2 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pBottom;
		private System.Windows.Forms.Button bZurueck;
		private System.Windows.Forms.Button bWeiter;
		private System.Windows.Forms.Button bAbbrechen;
		private System.Windows.Forms.GroupBox gbLinie;
		private System.Windows.Forms.Panel pTop;
		private System.Windows.Forms.Panel pCenter;
		private System.Windows.Forms.GroupBox gbLineTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lStatus;
		private System.Windows.Forms.ProgressBar pbStatus;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.PictureBox pbImage;
		private System.Windows.Forms.Button bOpen;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbDatei;
		private System.Windows.Forms.OpenFileDialog dlgOpen;

		private System.ComponentModel.Container components = null;

		public TActivation_3_2_2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Text = TStartup.ffdDaten.getDialogText();
			pTop.BackColor = TStartup.ffdDaten.getProductColor();
			Image img = TStartup.ffdDaten.getProductImage();
			// With no product image, the picture and the header label are both hidden.
			if( img == null ) 
			{
				pbImage.Visible = false;
				label1.Visible = false;
			}
			else 
			{
				// x = 500 minus the image width, e.g. 64 px gives x = 436.
				pbImage.Location = new Point(500 - img.Width, 10);
				pbImage.Size = img.Size;
				pbImage.Image = img;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TActivation_3_2_2));
			this.pTop = new System.Windows.Forms.Panel();
			this.pbImage = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.gbLineTop = new System.Windows.Forms.GroupBox();
			this.pBottom = new System.Windows.Forms.Panel();
			this.gbLinie = new System.Windows.Forms.GroupBox();
			this.bAbbrechen = new System.Windows.Forms.Button();
			this.bWeiter = new System.Windows.Forms.Button();
			this.bZurueck = new System.Windows.Forms.Button();
			this.pCenter = new System.Windows.Forms.Panel();
			this.bOpen = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbDatei = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pbStatus = new System.Windows.Forms.ProgressBar();
			this.lStatus = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			this.pTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			this.pBottom.SuspendLayout();
			this.pCenter.SuspendLayout();
			this.SuspendLayout();
			// 
			// pTop
			// 
			this.pTop.BackColor = System.Drawing.Color.White;
			this.pTop.Controls.Add(this.pbImage);
			this.pTop.Controls.Add(this.label1);
			this.pTop.Controls.Add(this.gbLineTop);
			this.pTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pTop.Location = new System.Drawing.Point(0, 0);
			this.pTop.Name = "pTop";
			this.pTop.Size = new System.Drawing.Size(504, 72);
			this.pTop.TabIndex = 0;
			// 
			// pbImage
			// 
			this.pbImage.Image = ((System.Drawing.Image)(resources.GetObject("pbImage.Image")));
			this.pbImage.Location = new System.Drawing.Point(280, 10);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(56, 52);
			this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbImage.TabIndex = 10;
			this.pbImage.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(32, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "Freigabeantwort-Datei einlesen";
			// 
			// gbLineTop
			// 
			this.gbLineTop.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbLineTop.Location = new System.Drawing.Point(0, 67);
			this.gbLineTop.Name = "gbLineTop";
			this.gbLineTop.Size = new System.Drawing.Size(504, 5);
			this.gbLineTop.TabIndex = 5;
			this.gbLineTop.TabStop = false;
			// 
			// pBottom
			// 
			this.pBottom.Controls.Add(this.gbLinie);
			this.pBottom.Controls.Add(this.bAbbrechen);
			this.pBottom.Controls.Add(this.bWeiter);
			this.pBottom.Controls.Add(this.bZurueck);
			this.pBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pBottom.Location = new System.Drawing.Point(0, 309);
			this.pBottom.Name = "pBottom";
			this.pBottom.Size = new System.Drawing.Size(504, 56);
			this.pBottom.TabIndex = 1;
			// 
			// gbLinie
			// 
			this.gbLinie.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbLinie.Location = new System.Drawing.Point(0, 0);
			this.gbLinie.Name = "gbLinie";
			this.gbLinie.Size = new System.Drawing.Size(504, 5);
			this.gbLinie.TabIndex = 3;
			this.gbLinie.TabStop = false;
			// 
			// bAbbrechen
			// 
			this.bAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bAbbrechen.Location = new System.Drawing.Point(416, 16);
			this.bAbbrechen.Name = "bAbbrechen";
			this.bAbbrechen.Size = new System.Drawing.Size(80, 24);
			this.bAbbrechen.TabIndex = 2;
			this.bAbbrechen.Text = "Abbrechen";
			this.bAbbrechen.Click += new System.EventHandler(this.bAbbrechen_Click);
			// 
			// bWeiter
			// 
			this.bWeiter.Location = new System.Drawing.Point(312, 16);
			this.bWeiter.Name = "bWeiter";
			this.bWeiter.Size = new System.Drawing.Size(80, 24);
			this.bWeiter.TabIndex = 1;
			this.bWeiter.Text = "Weiter >";
			this.bWeiter.Click += new System.EventHandler(this.bWeiter_Click);
			// 
			// bZurueck
			// 
			this.bZurueck.Location = new System.Drawing.Point(232, 16);
			this.bZurueck.Name = "bZurueck";
			this.bZurueck.Size = new System.Drawing.Size(80, 24);
			this.bZurueck.TabIndex = 0;
			this.bZurueck.Text = "< Zurück";
			this.bZurueck.Click += new System.EventHandler(this.bZurueck_Click);
			// 
			// pCenter
			// 
			this.pCenter.Controls.Add(this.bOpen);
			this.pCenter.Controls.Add(this.label6);
			this.pCenter.Controls.Add(this.label3);
			this.pCenter.Controls.Add(this.tbDatei);
			this.pCenter.Dock = System.Windows.Forms.DockStyle.Top;
			this.pCenter.Location = new System.Drawing.Point(0, 72);
			this.pCenter.Name = "pCenter";
			this.pCenter.Size = new System.Drawing.Size(504, 232);
			this.pCenter.TabIndex = 2;
			// 
			// bOpen
			// 
			this.bOpen.Location = new System.Drawing.Point(400, 72);
			this.bOpen.Name = "bOpen";
			this.bOpen.Size = new System.Drawing.Size(80, 23);
			this.bOpen.TabIndex = 18;
			this.bOpen.Text = "durchsuchen";
			this.bOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(48, 104);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(336, 40);
			this.label6.TabIndex = 17;
			this.label6.Text = "Öffnen Sie das Verzeichnis, in dem sich Ihre Freigabeantwort-Datei befindet und w" +
				"ählen Sie diese aus.";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(32, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(336, 16);
			this.label3.TabIndex = 16;
			this.label3.Text = "Dateiname:";
			// 
			// tbDatei
			// 
			this.tbDatei.Enabled = false;
			this.tbDatei.Location = new System.Drawing.Point(48, 72);
			this.tbDatei.Name = "tbDatei";
			this.tbDatei.Size = new System.Drawing.Size(336, 20);
			this.tbDatei.TabIndex = 15;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(0, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 23);
			this.label5.TabIndex = 0;
			// 
			// pbStatus
			// 
			this.pbStatus.Location = new System.Drawing.Point(0, 0);
			this.pbStatus.Name = "pbStatus";
			this.pbStatus.Size = new System.Drawing.Size(100, 23);
			this.pbStatus.TabIndex = 0;
			// 
			// lStatus
			// 
			this.lStatus.Location = new System.Drawing.Point(0, 0);
			this.lStatus.Name = "lStatus";
			this.lStatus.Size = new System.Drawing.Size(100, 23);
			this.lStatus.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 23);
			this.label4.TabIndex = 0;
			// 
			// dlgOpen
			// 
			this.dlgOpen.DefaultExt = "xsfreigabe";
			this.dlgOpen.FileName = "FreigabeAntwort.xsfreigabe";
			this.dlgOpen.Filter = "Freigabeantwort-Datei|*.xsfreigabe";
			this.dlgOpen.Title = "Freigabeantwort-Datei";
			// 
			// TActivation_3_2_2
			// 
			this.AcceptButton = this.bWeiter;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bAbbrechen;
			this.ClientSize = new System.Drawing.Size(504, 365);
			this.ControlBox = false;
			this.Controls.Add(this.pCenter);
			this.Controls.Add(this.pBottom);
			this.Controls.Add(this.pTop);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TActivation_3_2_2";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Assistent zur Produktfreigabe";
			this.pTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			this.pBottom.ResumeLayout(false);
			this.pCenter.ResumeLayout(false);
			this.pCenter.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void bZurueck_Click(object sender, System.EventArgs e)
		{
			// Back leads to the same "frm_2_2_0" page as the request-file page.
			Form  frm=(Form)TStartup.htForms["frm_2_2_0"];
			frm.Location = this.Location;
			frm.Show();
			this.Hide();
		}

		private void bWeiter_Click(object sender, System.EventArgs e)
		{
			// tbDatei is disabled, so it only holds text chosen through bOpen_Click.
			if (tbDatei.Text.Trim().Length <= 0)
			{
				MessageBox.Show("Es wurde keine Datei angegeben!");
			}
			else 
			{
				TStartup.fdDaten.FileName = tbDatei.Text;
				TActivation_4_2_2 f = (TActivation_4_2_2)TStartup.htForms["frm_4_2_2"];
				f.Location = this.Location;
				f.Show();
				this.Hide();
				// Process is called only after this page is hidden and the next one is shown.
				f.Process();
			}
		}

		private void bAbbrechen_Click(object sender, System.EventArgs e)
		{
			 ((Form) TStartup.htForms["frm_0_0_0"]).Close();
		}

		private void bOpen_Click(object sender, System.EventArgs e)
		{
			// Cancelling the dialog leaves any earlier path unchanged.
			if( dlgOpen.ShowDialog() == DialogResult.OK ) 
			{
				this.tbDatei.Text = dlgOpen.FileName;
			}
		}
	}
}

/*
 * Last page shared by both wizard branches. A subclass passes its step to Ausfuehren, which runs
 * it under a wait cursor. The success text, or the error text followed by every exception message,
 * goes into lStatus. Fertig closes the main form and with it the wizard.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace nsBELLATIA.nsActivation.nsForms
{
	/// <summary>
	/// Gemeinsame Abschlussseite der Seiten 4_2_1 und 4_2_2: führt den Freigabeschritt aus und zeigt sein Ergebnis
	/// </summary>
	public class TActivation_4_2_0 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lStatus;
		private System.Windows.Forms.Button bFertig;

		/// <summary>
		/// ATitel goes into the header label, so each subclass names its own step.
		/// </summary>
		public TActivation_4_2_0(string ATitel)
		{
			InitializeComponent();

			label1.Text = ATitel;
			Text = TStartup.ffdDaten.getDialogText();
			pTop.BackColor = TStartup.ffdDaten.getProductColor();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pTop = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.lStatus = new System.Windows.Forms.Label();
			this.bFertig = new System.Windows.Forms.Button();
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
			// 
			// lStatus
			// 
			this.lStatus.Location = new System.Drawing.Point(32, 96);
			this.lStatus.Name = "lStatus";
			this.lStatus.Size = new System.Drawing.Size(440, 208);
			// 
			// bFertig
			// 
			this.bFertig.Location = new System.Drawing.Point(416, 325);
			this.bFertig.Size = new System.Drawing.Size(80, 24);
			this.bFertig.Text = "Fertig";
			this.bFertig.Click += new System.EventHandler(this.bFertig_Click);
			// 
			// TActivation_4_2_0
			// 
			this.AcceptButton = this.bFertig;
			this.ClientSize = new System.Drawing.Size(504, 365);
			this.ControlBox = false;
			this.Controls.Add(this.lStatus);
			this.Controls.Add(this.bFertig);
			this.Controls.Add(this.pTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.pTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Führt den Freigabeschritt aus und zeigt, wie er endete
		/// </summary>
		protected void Ausfuehren(MethodInvoker ASchritt, string AErfolg, string AFehler)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				ASchritt();
				lStatus.Text = AErfolg;
			}
			catch (Exception e)
			{
				// GetMessages adds each inner exception's message on its own line, so the cause
				// behind a wrapped error is shown too.
				lStatus.Text = AFehler + "\r\n\r\n" + TStartup.GetMessages(e);
			}
			finally
			{
				// This runs after the catch as well, so the cursor is reset even if building the
				// error text throws.
				Cursor = Cursors.Default;
			}
		}

		private void bFertig_Click(object sender, System.EventArgs e)
		{
			((Form) TStartup.htForms["frm_0_0_0"]).Close();
		}
	}
}

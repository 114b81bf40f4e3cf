using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace nsBELLATIA.nsFramework.ns20.nsWinForms {
    partial class TExceptionForm {
        private IContainer components;
        private PictureBox _pbIcon;
        private System.Windows.Forms.ImageList _ilImages;
        private FlowLayoutPanel _flpMeinPanel;
        private PictureBox _pbDefaultPicture;
        private FlowLayoutPanel _flpDefaultPanel;
        private Label _lDefaultLabel;
        private Button _bClose;
        private Panel _pLine;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TExceptionForm));
            this._pbIcon = new System.Windows.Forms.PictureBox();
            this._ilImages = new System.Windows.Forms.ImageList(this.components);
            this._flpMeinPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._pbDefaultPicture = new System.Windows.Forms.PictureBox();
            this._flpDefaultPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._lDefaultLabel = new System.Windows.Forms.Label();
            this._bClose = new System.Windows.Forms.Button();
            this._pLine = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._pbIcon)).BeginInit();
            this._flpMeinPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbDefaultPicture)).BeginInit();
            this._flpDefaultPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pbIcon
            // 
            this._pbIcon.Location = new System.Drawing.Point(12, 12);
            this._pbIcon.Name = "_pbIcon";
            this._pbIcon.Size = new System.Drawing.Size(63, 62);
            this._pbIcon.TabIndex = 0;
            this._pbIcon.TabStop = false;
            // 
            // _ilImages
            // 
            this._ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_ilImages.ImageStream")));
            this._ilImages.TransparentColor = System.Drawing.Color.Transparent;
            this._ilImages.Images.SetKeyName(0, "Pfeil.png");
            //
            // _flpMeinPanel
            //
            this._flpMeinPanel.Controls.Add(this._pbDefaultPicture);
            this._flpMeinPanel.Controls.Add(this._flpDefaultPanel);
            this._flpMeinPanel.Location = new System.Drawing.Point(81, 12);
            this._flpMeinPanel.Name = "_flpMeinPanel";
            this._flpMeinPanel.Size = new System.Drawing.Size(508, 62);
            this._flpMeinPanel.TabIndex = 2;
            // 
            // _pbDefaultPicture
            // 
            this._pbDefaultPicture.Location = new System.Drawing.Point(3, 8);
            this._pbDefaultPicture.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this._pbDefaultPicture.Name = "_pbDefaultPicture";
            this._pbDefaultPicture.Size = new System.Drawing.Size(45, 38);
            this._pbDefaultPicture.TabIndex = 3;
            this._pbDefaultPicture.TabStop = false;
            // 
            // _flpDefaultPanel
            // 
            this._flpDefaultPanel.Controls.Add(this._lDefaultLabel);
            this._flpDefaultPanel.Location = new System.Drawing.Point(54, 8);
            this._flpDefaultPanel.Margin = new System.Windows.Forms.Padding(3, 8, 3, 5);
            this._flpDefaultPanel.Name = "_flpDefaultPanel";
            this._flpDefaultPanel.Size = new System.Drawing.Size(451, 38);
            this._flpDefaultPanel.TabIndex = 2;
            // 
            // _lDefaultLabel
            // 
            this._lDefaultLabel.AutoSize = true;
            this._lDefaultLabel.Location = new System.Drawing.Point(3, 0);
            this._lDefaultLabel.Name = "_lDefaultLabel";
            this._lDefaultLabel.Size = new System.Drawing.Size(0, 13);
            this._lDefaultLabel.TabIndex = 0;
            // 
            // _bClose
            // 
            this._bClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._bClose.Location = new System.Drawing.Point(183, 106);
            this._bClose.Name = "_bClose";
            this._bClose.Size = new System.Drawing.Size(212, 23);
            this._bClose.TabIndex = 3;
            this._bClose.Text = "OK";
            this._bClose.UseVisualStyleBackColor = true;
            // 
            // _pLine
            // 
            this._pLine.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._pLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._pLine.Location = new System.Drawing.Point(12, 90);
            this._pLine.Name = "_pLine";
            this._pLine.Size = new System.Drawing.Size(574, 4);
            this._pLine.TabIndex = 4;
            // 
            // TExceptionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 139);
            this.Controls.Add(this._pLine);
            this.Controls.Add(this._bClose);
            this.Controls.Add(this._flpMeinPanel);
            this.Controls.Add(this._pbIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TExceptionForm";
            this.Load += new System.EventHandler(this.TExceptionForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this._pbIcon)).EndInit();
            this._flpMeinPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pbDefaultPicture)).EndInit();
            this._flpDefaultPanel.ResumeLayout(false);
            this._flpDefaultPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}

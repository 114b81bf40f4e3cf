/*
 * Exception dialog that shows a chain of messages. The first message goes into the designer's
 * default label, and each further message gets an arrow picture and its own panel. The message
 * panel and the form grow to fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace nsBELLATIA.nsFramework.ns20.nsWinForms {
    internal partial class TExceptionForm : Form {

        internal TExceptionForm(string AICaption, string[] AIMessages) {
            InitializeComponent();
            Text = AICaption;
            AddMessages(AIMessages);
        }

        private void AddMessages(string[] AIMessages) {
            foreach (string Message in AIMessages) {
                AddMessage(Message);
            }
            // Only the first panel is resized after all messages are in. Example: label 50, panel
            // 38, margins 8 and 5 give a growth of 50 + 13 - 38 = 25, and the panel, the message
            // panel and the form each grow by 25.
            if (_lDefaultLabel.Height > _flpDefaultPanel.Height) {
                int iGrowth = (_lDefaultLabel.Height + _flpDefaultPanel.Margin.Bottom + _flpDefaultPanel.Margin.Top) - _flpDefaultPanel.Height;
                _flpDefaultPanel.Height += iGrowth;
                _flpMeinPanel.Height    += iGrowth;
                Height                  += iGrowth;
            }
        }

        private void AddMessage(string AIMessage) {
            // An empty message leaves the label empty, so the next message also lands in the
            // default label.
            if (_lDefaultLabel.Text == "") {
                _lDefaultLabel.Text = AIMessage;
                return;
            }

            PictureBox     pbNextPictureBox = new PictureBox();
            pbNextPictureBox.Image          = _ilImages.Images[0];
            pbNextPictureBox.Height         = _pbDefaultPicture.Height;
            pbNextPictureBox.Width          = _pbDefaultPicture.Width;
            _flpMeinPanel.Controls.Add( pbNextPictureBox );

            Label lNextLabel      = new Label();
            lNextLabel.AutoSize   = true;
            lNextLabel.Text       = AIMessage;

            FlowLayoutPanel flpNextFlowLayout    = new FlowLayoutPanel();
            flpNextFlowLayout.Height             = _flpDefaultPanel.Height;
            flpNextFlowLayout.Width              = _flpDefaultPanel.Width;
            flpNextFlowLayout.Margin             = _flpDefaultPanel.Margin;
            flpNextFlowLayout.Controls.Add( lNextLabel );
            // The added panel is made taller only when the label plus both margins exceeds the
            // default panel height.
            int iLabelHeight = lNextLabel.Height + _flpDefaultPanel.Margin.Bottom + _flpDefaultPanel.Margin.Top;
            if( iLabelHeight > _flpDefaultPanel.Height ) {
                flpNextFlowLayout.Height = iLabelHeight;
            }
            _flpMeinPanel.Controls.Add( flpNextFlowLayout );

            // Each added panel makes the message panel and the form taller by its height.
            _flpMeinPanel.Height               += flpNextFlowLayout.Height;
            Height                             +=flpNextFlowLayout.Height;
        }

        private void TExceptionForm_Load(object sender, EventArgs e) {
            _pbIcon.Image    = SystemIcons.Error.ToBitmap();
            // The default arrow is set on Load, while added pictures get theirs when they are
            // created.
            _pbDefaultPicture.Image = _ilImages.Images[0];
        }
    }
}

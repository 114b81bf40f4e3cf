using System;
using System.Collections.Generic;
using System.Linq;

namespace nsBELLATIA.nsFramework.ns20.nsWinForms {
    /// <summary>
    /// Helper to convert exception into an exception message dialog.
    /// </summary>
    public class TExceptionDialog {

        /// <summary>
        /// Shows a new instance of Exception form to the user.
        /// If an inner exception is part of the passed exception object, you can navigate through the exceptions by click on the arrow.
        /// </summary>
        /// <param name="AICaption">Caption of the form</param>
        /// <param name="AIException">Exception to show</param>
        public static void ShowDialog(string AICaption, Exception AIException) {
            if (AIException == null) {
                throw new ArgumentNullException("AIException");
            }
            string[] Messages = BuildMessages(AIException);
            ShowDialog(AICaption, Messages);
        }
        /// <summary>
        /// Shows a new instance of Exception form to the user.
        /// You are responsible to provide the exception messages.
        /// </summary>
        /// <param name="AICaption">Caption of the form</param>
        /// <param name="AIMessages">Exception messages to show</param>
        public static void ShowDialog(string AICaption, string[] AIMessages) {
            // The form is disposed once the modal dialog has closed.
            using (TExceptionForm Form = new TExceptionForm(AICaption, AIMessages)) {
                Form.ShowDialog();
            }

        }
        /// <summary>
        /// Creates Exception messages from an exception instance.
        /// </summary>
        /// <param name="AIException">Exception instance</param>
        /// <returns>Messages for handled to the form</returns>
        public static string[] BuildMessages(Exception AIException) {
            if (AIException == null) {
                throw new ArgumentNullException("AIException");
            }
            List<string> Messages = new List<string>();
            // The outer message comes first, then each inner exception in order. E.g. A wrapping B
            // wrapping C gives [A, B, C].
            Messages.Add(AIException.Message);
            if (AIException.InnerException != null) {
                // The recursion is as deep as the chain of inner exceptions.
                Messages.AddRange(BuildMessages(AIException.InnerException));
            }
            return Messages.ToArray();
        }
    }
}

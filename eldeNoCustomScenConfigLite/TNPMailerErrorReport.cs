/*
 * Error report dialog that lists each collected message on its own line, in a read-only text box
 * filling the form.
 */
using MetroFramework.Controls;
using System;
using System.Collections.Generic;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPMailerErrorReport : TNPMailer
    {
        List<string> messages;
        List<Exception> exceptions;

        public TNPMailerErrorReport(List<string> messages, List<Exception> exceptions)
        {
            this.messages = messages;
            // These are the panel's own list references, and the panel clears them after this
            // dialog closes.
            this.exceptions = exceptions;

            Text = "Error Report";

            MetroTextBox textBox = new MetroTextBox();
            textBox.Multiline = true;
            textBox.Theme = Theme;
            textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            textBox.ReadOnly = true;

            Controls.Add(textBox);

            foreach(string text in messages ) textBox.AppendText(text + Environment.NewLine);

            
        }
        
    }
}

/*
 * Red message strip shared across the window. A message with an exception is collected and makes
 * the label clickable, which opens a report of all collected messages. A plain message only
 * replaces the text and leaves the label not clickable. Closing the strip or opening the report
 * hides it and clears both lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPErrorPanel : TNPMessagePanel
    {
        List<string> messages;
        List<Exception> exceptions;

        public TNPErrorPanel()
        {
            BackColor = Color.Firebrick;
            messages = new List<string>();
            exceptions = new List<Exception>();

            close.Click += close_Click;
            label.Click += label_Click;
        }

        public void setMessage(string message, string errorMessage, Exception exception)
        {
            // Entries pile up until the panel is closed or the report opened, so the report lists
            // every error since the last clear.
            label.Text = message + " Click for details.";
            label.Enabled = true;
            exceptions.Add(exception);
            messages.Add(errorMessage);
            Visible = true;
        }

        public void setMessage(string message)
        {
            label.Text = message;
            // Disabling the label blocks the report click; errors collected earlier stay in the
            // lists.
            label.Enabled = false;            
            Visible = true;
        }

        private void label_Click(object sender, EventArgs e)
        {
            using (TNPMailerErrorReport mail = new TNPMailerErrorReport(messages, exceptions))
            {
                mail.ShowDialog();
            }
            dispose();
        }

        private void dispose()
        {
            Visible = false;
            exceptions.Clear();
            messages.Clear();
        }

        private void close_Click(object sender, EventArgs e)
        {
            dispose();
        }
    }
}

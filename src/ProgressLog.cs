/*
 * Appends a status entry to a form's text box, optionally prefixed with the current time, and ends
 * each entry with a line break.
 */
using System;
using System.Windows.Forms;

namespace galtaNo
{
    /// <summary>
    /// The status log that every tool window's AddProgressText writes to.
    /// </summary>
    internal static class ProgressLog
    {
        internal static void Append(TextBox progressTb, string text, bool prependTimestamp)
        {
            if (prependTimestamp)
            {
                text = DateTime.Now.ToString("HH:mm:ss") + " - " + text;
            }

            if (!text.EndsWith(Environment.NewLine))
            {
                text += Environment.NewLine;
            }

            progressTb.AppendText(text);
            // Processes pending window messages so the new text is painted while long work runs on
            // the UI thread.
            Application.DoEvents();
        }
    }
}

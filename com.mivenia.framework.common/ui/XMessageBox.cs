using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using com.mivenia.framework.common.logging;

namespace com.mivenia.framework.common.ui.XMessageBox
{
    /// <summary>
    /// A message box whose text may hold links in braces ("{Einstellungen}", FileLink), which
    /// may offer a help topic, and which the user may suppress: a suppressed message is not
    /// shown again and answers as the user answered it then, until the XMessageBoxManager shows
    /// it again.
    /// </summary>
    public static class XMessageBox
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(XMessageBox));
        private const string DefaultCaption = "mivenia";
        private static readonly Dictionary<string, SuppressedMessage> s_suppressed = new Dictionary<string, SuppressedMessage>();

        public delegate void LinkClickedHandler(string address, MessageBoxLinkClickedEventArgs e);
        public delegate void CountChangedHandler(int count);

        /// <summary>
        /// A link in a message was clicked; AbortMessage closes the message with DialogResult.Abort.
        /// </summary>
        public static event LinkClickedHandler LinkClicked;

        /// <summary>
        /// The number of suppressed messages changed.
        /// </summary>
        public static event CountChangedHandler CountChanged;

        public class MessageBoxLinkClickedEventArgs : EventArgs
        {
            public bool AbortMessage { get; set; }
        }

        internal class SuppressedMessage
        {
            public string Caption;
            public string Text;
            public DialogResult Result;
        }

        public static DialogResult Show(string text, bool suppressable)
        {
            return Show(null, text, DefaultCaption, MessageBoxButtons.OK, MessageBoxIcon.Information, suppressable, null);
        }

        public static DialogResult Show(string text, string caption, bool suppressable)
        {
            return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information, suppressable, null);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon, false, null);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool suppressable)
        {
            return Show(null, text, caption, buttons, icon, suppressable, null);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool suppressable, string helpTopic)
        {
            return Show(null, text, caption, buttons, icon, suppressable, helpTopic);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon, false, null);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool suppressable)
        {
            return Show(owner, text, caption, buttons, icon, suppressable, null);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool suppressable, string helpTopic)
        {
            SuppressedMessage suppressed;
            // Only suppressable calls consult the store. With suppressable false the form always
            // shows, even for a suppressed message.
            if (suppressable && s_suppressed.TryGetValue(Key(caption, text), out suppressed))
            {
                Logger.Info("Ausgeblendete Meldung: " + caption + " -> " + suppressed.Result);
                return suppressed.Result;
            }
            using (var form = new MessageForm(text, caption, buttons, icon, suppressable, helpTopic))
            {
                var result = form.ShowDialog(owner);
                // Abort is never remembered. It is what a link handler's AbortMessage yields and
                // also the Abort button of AbortRetryIgnore, so neither is replayed later.
                if (result != DialogResult.Abort && form.DontShowAgain)
                {
                    // The indexer overwrites, so a repeated message keeps only the latest answer.
                    s_suppressed[Key(caption, text)] = new SuppressedMessage { Caption = caption, Text = text, Result = result };
                    RaiseCountChanged();
                }
                return result;
            }
        }

        /// <summary>
        /// The markup of a link to a folder, which opens it.
        /// </summary>
        public static string FileLink(string path)
        {
            // The link pattern excludes braces, so a path containing '{' or '}' shows as plain
            // text, not as a link.
            return "{" + path + "}";
        }

        public static void LoadSuppressedMessages(string file)
        {
            // Clearing comes first. A missing file leaves nothing suppressed, and so does one that
            // fails to parse, since Load parses the whole document before the loop.
            s_suppressed.Clear();
            if (File.Exists(file))
            {
                try
                {
                    // Only XmlException is caught. A missing or unknown result attribute makes
                    // Enum.Parse throw out of this method, keeping the entries read so far and
                    // skipping CountChanged.
                    foreach (var message in XDocument.Load(file).Root.Elements("message"))
                    {
                        var suppressed = new SuppressedMessage
                        {
                            Caption = (string)message.Attribute("caption"),
                            Text = message.Value,
                            Result = (DialogResult)Enum.Parse(typeof(DialogResult), (string)message.Attribute("result"))
                        };
                        s_suppressed[Key(suppressed.Caption, suppressed.Text)] = suppressed;
                    }
                }
                catch (XmlException e)
                {
                    Logger.Warn("Ausgeblendete Meldungen nicht lesbar: " + file + ": " + e.Message);
                }
            }
            RaiseCountChanged();
        }

        public static void StoreSuppressedMessages(string file)
        {
            // Save overwrites the file. The result is written by enum name, which Enum.Parse reads
            // back.
            new XDocument(new XElement("messages", s_suppressed.Values.Select(m =>
                new XElement("message", new XAttribute("caption", m.Caption ?? string.Empty), new XAttribute("result", m.Result), m.Text))))
                .Save(file);
        }

        internal static List<SuppressedMessage> SuppressedMessages
        {
            // This is a copy, so callers may call ShowAgain while iterating it.
            get { return s_suppressed.Values.ToList(); }
        }

        /// <summary>
        /// The message is shown again from now on.
        /// </summary>
        internal static void ShowAgain(SuppressedMessage message)
        {
            s_suppressed.Remove(Key(message.Caption, message.Text));
            RaiseCountChanged();
        }

        private static string Key(string caption, string text)
        {
            // For example, caption "A" and text "B" give the key "A\nB".
            return caption + "\n" + text;
        }

        private static void RaiseCountChanged()
        {
            // The local copy keeps a subscriber leaving between the check and the call from
            // causing a null call.
            var handler = CountChanged;
            if (handler != null) handler(s_suppressed.Count);
        }

        internal static bool RaiseLinkClicked(string address)
        {
            var args = new MessageBoxLinkClickedEventArgs();
            var handler = LinkClicked;
            if (handler != null) handler(address, args);
            // With no subscriber nothing aborts, and OpenLink goes on to try the address as a
            // folder.
            return args.AbortMessage;
        }

        private sealed class MessageForm : Form
        {
            private readonly CheckBox _dontShowAgain = new CheckBox
            {
                Text = "Diese Meldung nicht mehr anzeigen", AutoSize = true, Margin = new Padding(10, 0, 10, 0)
            };

            public MessageForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool suppressable, string helpTopic)
            {
                Text = caption;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = MinimizeBox = ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;

                var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10) };
                // The icon goes in column 0 and the text in column 1, the checkbox goes under the
                // text, and the buttons take row 2 across both columns.
                layout.Controls.Add(new PictureBox { Image = IconOf(icon), Size = new Size(32, 32) }, 0, 0);
                layout.Controls.Add(MessageLabel(text), 1, 0);
                if (suppressable)
                {
                    layout.Controls.Add(_dontShowAgain, 1, 1);
                }
                var buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
                // The panel lays out right to left, so the reversal shows the buttons in ResultsOf
                // order from left to right.
                foreach (var result in ResultsOf(buttons).Reverse())
                {
                    var button = new Button { Text = TextOf(result), DialogResult = result };
                    buttonPanel.Controls.Add(button);
                    if (AcceptButton == null) AcceptButton = button;
                    // Escape answers Cancel or No, or OK when OK is the only button.
                    // AbortRetryIgnore has none of these, so it gets no CancelButton.
                    if (result == DialogResult.Cancel || result == DialogResult.No || buttons == MessageBoxButtons.OK) CancelButton = button;
                }
                if (!string.IsNullOrEmpty(helpTopic))
                {
                    // Help has no DialogResult, so clicking it leaves the message open. Being
                    // added last, it sits leftmost.
                    var help = new Button { Text = "Hilfe" };
                    help.Click += (sender, e) => ShowHelp(helpTopic);
                    buttonPanel.Controls.Add(help);
                }
                layout.Controls.Add(buttonPanel, 0, 2);
                layout.SetColumnSpan(buttonPanel, 2);
                Controls.Add(layout);
                ActiveControl = (Control)AcceptButton;
            }

            public bool DontShowAgain
            {
                get { return _dontShowAgain.Checked; }
            }

            /// <summary>
            /// The text without the braces of its links, and below it each "{address}" as a link.
            /// </summary>
            private Control MessageLabel(string text)
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Margin = new Padding(10, 5, 10, 15) };
                // A null text shows an empty label.
                text = text ?? string.Empty;
                // Braces are dropped and their contents kept. For example, "Siehe {C:\Daten}."
                // shows "Siehe C:\Daten." with the link "C:\Daten" below it.
                panel.Controls.Add(new Label { Text = Regex.Replace(text, @"\{([^{}]*)\}", "$1"), AutoSize = true, MaximumSize = new Size(600, 0) });
                foreach (Match match in Regex.Matches(text, @"\{([^{}]*)\}"))
                {
                    var address = match.Groups[1].Value;
                    var link = new LinkLabel { Text = address, AutoSize = true };
                    link.LinkClicked += (sender, e) => OpenLink(address);
                    panel.Controls.Add(link);
                }
                return panel;
            }

            private void OpenLink(string address)
            {
                if (RaiseLinkClicked(address))
                {
                    // Setting DialogResult closes the modal form. Show then does not remember the
                    // answer.
                    DialogResult = DialogResult.Abort;
                }
                else if (Directory.Exists(address))
                {
                    try
                    {
                        Process.Start(address);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn("Ordner " + address + " nicht zu oeffnen: " + e.Message);
                    }
                }
            }

            private void ShowHelp(string topic)
            {
                try
                {
                    // The help file is looked for beside the executable. Failures are only logged.
                    Help.ShowHelp(this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mivenia.chm"), HelpNavigator.Topic, topic);
                }
                catch (Exception e)
                {
                    Logger.Warn("Hilfe " + topic + " nicht zu zeigen: " + e.Message);
                }
            }

            private static Image IconOf(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Error:
                        return SystemIcons.Error.ToBitmap();
                    case MessageBoxIcon.Warning:
                        return SystemIcons.Warning.ToBitmap();
                    case MessageBoxIcon.Question:
                        return SystemIcons.Question.ToBitmap();
                    case MessageBoxIcon.Information:
                        return SystemIcons.Information.ToBitmap();
                    default:
                        // MessageBoxIcon.None gets no image. Hand, Exclamation and Asterisk share
                        // values with Error, Warning and Information, so they map above.
                        return null;
                }
            }

            private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel:
                        return new[] { DialogResult.OK, DialogResult.Cancel };
                    case MessageBoxButtons.AbortRetryIgnore:
                        return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    case MessageBoxButtons.YesNoCancel:
                        return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    case MessageBoxButtons.YesNo:
                        return new[] { DialogResult.Yes, DialogResult.No };
                    case MessageBoxButtons.RetryCancel:
                        return new[] { DialogResult.Retry, DialogResult.Cancel };
                    default:
                        // OK, and any value not listed, give a single OK button.
                        return new[] { DialogResult.OK };
                }
            }

            private static string TextOf(DialogResult result)
            {
                switch (result)
                {
                    // Cancel and Abort share one label; only their DialogResult differs.
                    case DialogResult.Cancel:
                        return "Abbrechen";
                    case DialogResult.Yes:
                        return "Ja";
                    case DialogResult.No:
                        return "Nein";
                    case DialogResult.Retry:
                        return "Wiederholen";
                    case DialogResult.Ignore:
                        return "Ignorieren";
                    case DialogResult.Abort:
                        return "Abbrechen";
                    default:
                        return "OK";
                }
            }
        }
    }
}

using System;
using System.Reflection;
using System.Windows.Forms;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Names the program, its version and whether the machine is online.
    /// </summary>
    public class DlgAbout : Form
    {
        public DlgAbout(bool isOnline)
        {
            // GetEntryAssembly returns null when no managed entry point started the process. The
            // name then comes from this library's assembly.
            var program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            Text = "Über " + program.GetName().Name;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(15) };
            layout.Controls.Add(new Label
            {
                AutoSize = true,
                Text = program.GetName().Name + " " + program.GetName().Version + Environment.NewLine + "(C) mivenia GbR" +
                       Environment.NewLine + Environment.NewLine + (isOnline ? "Netzwerk verbunden" : "Kein Netzwerk")
            });
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            layout.Controls.Add(ok);
            Controls.Add(layout);
            // Enter and Escape both close with OK, the dialog's only result.
            AcceptButton = CancelButton = ok;
        }
    }
}

using System;
using System.Windows.Forms;
using com.mivenia.administration.dbcheck.dialogs;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;

namespace com.mivenia.administration.dbcheck.main
{
    public static class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// The check of the picture database against its picture folders.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            using (LogManager.GetTracer(Logger))
            {
                Application.ThreadException += (sender, e) => EndApplicationWithMessage(e.Exception);
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => EndApplicationWithMessage((Exception)e.ExceptionObject);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                LogManager.ReadLogSettings();

                Application.Run(new DlgMain());
            }
        }

        private static void EndApplicationWithMessage(Exception ex)
        {
            String str1 = "Information zum Fehler: " + ex.Message + Environment.NewLine + "Stack: " + Environment.NewLine + ex.StackTrace;
            String str = "Es ist ein unerwarteter Anwendungsfehler aufgetreten. Das Programm-Modul muss darum nun beendet werden." + Environment.NewLine + Environment.NewLine +
                         "Möchten Sie die Diagnosedaten nun ansehen?";
            Logger.Error(str1);
            if (MessageBox.Show(str, "Unerwarteter Anwendungsfehler", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
            {
                DlgDiagnose dlgDia = new DlgDiagnose();
                dlgDia.HinweisZumFehler = str1;
                dlgDia.ShowDialog();
            }
            Application.Exit();
        }
    }
}

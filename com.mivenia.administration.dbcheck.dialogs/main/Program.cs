/*
 * Runs the database check's main dialog inside a trace scope, after hooking exception handlers for
 * both the Windows Forms UI thread and the app domain, so an unhandled exception is logged,
 * offered to the user as diagnostic text and then ends the application. Log settings are read just
 * before the dialog starts.
 */
using System;
using System.Windows.Forms;
using com.mivenia.administration.dbcheck.dialogs;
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
            // The tracer is created before ReadLogSettings, so it traces Main only if tracing was
            // already on at this point; turning tracing on later does not add an exit line for
            // this scope.
            using (LogManager.GetTracer(Logger))
            {
                // This covers exceptions on the Windows Forms UI thread; the next handler covers
                // exceptions on other threads.
                Application.ThreadException += (sender, e) => EndApplicationWithMessage(e.Exception);
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => EndApplicationWithMessage((Exception)e.ExceptionObject);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                LogManager.ReadLogSettings();

                Application.Run(new DlgMain());
            }
        }

        /// <summary>
        /// Logs the message and stack as an error, which also counts an error in LogManager. If the
        /// user answers Yes, it shows them modally in DlgDiagnose, then ends the message loop.
        /// </summary>
        private static void EndApplicationWithMessage(Exception ex)
        {
            String diagnosedaten = "Information zum Fehler: " + ex.Message + Environment.NewLine + "Stack: " + Environment.NewLine + ex.StackTrace;
            String frage = "Es ist ein unerwarteter Anwendungsfehler aufgetreten. Das Programm-Modul muss darum nun beendet werden." + Environment.NewLine + Environment.NewLine +
                         "Möchten Sie die Diagnosedaten nun ansehen?";
            Logger.Error(diagnosedaten);
            if (MessageBox.Show(frage, "Unerwarteter Anwendungsfehler", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
            {
                DlgDiagnose dlgDiagnose = new DlgDiagnose();
                dlgDiagnose.HinweisZumFehler = diagnosedaten;
                dlgDiagnose.ShowDialog();
            }
            Application.Exit();
        }
    }
}

/*
 * Starts the Windows Forms application: it hooks handlers for UI-thread and unhandled exceptions,
 * sets visual styles and logging, and then chooses how to build the main dialog from the command
 * line. If the first argument names an existing, valid video file, the dialog opens with that
 * file, and any further arguments are joined into one option string. Otherwise the dialog opens
 * without a file. The dialog is kept in a static field so the shared error path can ask it to
 * write an error file before the application exits.
 */
using com.mivenia.framework.common.logging;
using com.mivenia.video.dialogs;
using System;
using System.IO;
using System.Windows.Forms;

namespace com.mivenia.video.main {
    public static class Program {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Stays null until Main builds the dialog, so an exception raised before then reaches
        /// EndApplicationWithMessage with this still null, and the try block there absorbs the
        /// failed call.
        /// </summary>
        private static DlgVideoconverterMain _currentRunningVideoconverterMainApplication;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args) {
            // The tracer encloses Application.Run, so it is disposed only after the main dialog
            // closes.
            using (LogManager.GetTracer(Logger)) {
                // Both handlers are attached before any form exists, so failures during startup
                // and inside the message loop all end in EndApplicationWithMessage.
                Application.ThreadException += ApplicationThreadException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

                Application.EnableVisualStyles();
                // SetCompatibleTextRenderingDefault has to run before the first window is created,
                // which is why it comes before any dialog construction.
                Application.SetCompatibleTextRenderingDefault(false);

                LogManager.ReadLogSettings();

                _currentRunningVideoconverterMainApplication = null;

                if (args.Length >= 1) {
                    //we check if we have enough args - or more than one short filename
                    string[] returnedArgs = args;
                    // Only a single argument that is not an existing path is split; several
                    // arguments, or one real path even with spaces in it, are taken as given.
                    if (args.Length == 1 && !File.Exists(args[0])) {
                        // A lone argument that is no file is split at spaces, so "clip.mp4 silent"
                        // becomes file plus option.
                        returnedArgs = args[0].Split(' ');
                    }
                    string tmpFile = returnedArgs[0];
                    // Both checks must pass; otherwise the fallback below opens an empty dialog
                    // and every argument is dropped.
                    if (File.Exists(tmpFile) && VideoConverter.IsValidVideoFile(tmpFile)) {
                        //we found a file and a processing mode has been identified; thus run the processing...
                        if (returnedArgs.Length > 1) {
                            string addtlArgument = "";
                            // The flag f skips the first element, the file, and each later element
                            // is appended with a leading space: file, silent, explode gives "
                            // silent explode", so the option string starts with a space.
                            bool f = true;
                            foreach (string t in returnedArgs) {
                                if (!f) {
                                    addtlArgument = addtlArgument + " " + t;
                                }
                                f = false;
                            }
                            _currentRunningVideoconverterMainApplication = new DlgVideoconverterMain(tmpFile, addtlArgument);
                        }
                        else {
                            _currentRunningVideoconverterMainApplication = new DlgVideoconverterMain(tmpFile);
                        }
                    }
                }
                // Reached when there are no arguments or when the file checks failed.
                if (_currentRunningVideoconverterMainApplication == null) {
                    _currentRunningVideoconverterMainApplication = new DlgVideoconverterMain();
                }
                Application.Run(_currentRunningVideoconverterMainApplication);
            }
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            EndApplicationWithMessage((Exception)e.ExceptionObject);
        }

        private static void ApplicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) {
            EndApplicationWithMessage(e.Exception);
        }

        private static void EndApplicationWithMessage(Exception ex) {
            // The message and stack trace go both to the log and to the diagnosis dialog.
            String diagnosedaten = "Information zum Fehler: " + ex.Message + Environment.NewLine + "Stack: " + Environment.NewLine + ex.StackTrace;
            String frage = "Es ist ein unerwarteter Anwendungsfehler aufgetreten. Das Programm-Modul muss darum nun beendet werden." + Environment.NewLine + Environment.NewLine +
                         "Bitte helfen Sie dabei, mivenia zu verbessern und senden die Diagnosedaten mit dem folgenden Dialog an den mivenia-Support - vielen Dank!" + Environment.NewLine +
                         Environment.NewLine + "Möchten Sie die Diagnosedaten nun an mivenia übermitteln?";
            Logger.Error(diagnosedaten);
            // Only a Yes answer opens the diagnosis dialog; it is modal, so the error file is
            // written after it closes.
            if (MessageBox.Show(frage, "Unerwarteter Anwendungsfehler", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes) {
                DlgDiagnose dlgDiagnose = new DlgDiagnose();
                dlgDiagnose.HinweisZumFehler = diagnosedaten;
                dlgDiagnose.ShowDialog();
            }
            try {
                // SaveErrorFile receives the user-facing question text, not the diagnosis data.
                _currentRunningVideoconverterMainApplication.SaveErrorFile(frage);
            }
            catch (Exception ex1) {
                Logger.Error("Es konnte keine err-Datei geschrieben werden: " + ex1.Message);
            }
            // Exit is requested even when the error file could not be written.
            Application.Exit();
        }
    }

}

/*
 * Starts the thesaurus program: it enables visual styles, reads the log settings, then runs
 * DlgThesaurus as the main form until that form closes.
 */
using System;
using System.Windows.Forms;
using com.mivenia.framework.common.logging;
using com.mivenia.thesaurus.dialogs;

namespace com.mivenia.thesaurus.main
{
    public static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any form is created, so it comes before DlgThesaurus is
            // constructed.
            Application.SetCompatibleTextRenderingDefault(false);
            LogManager.ReadLogSettings();
            Application.Run(new DlgThesaurus());
        }
    }
}

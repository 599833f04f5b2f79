/*
 * Loads the log settings, then parses the arguments and runs a QueryConsole only when parsing
 * succeeds.
 */
using CommandLine;
using com.mivenia.framework.common.logging;

namespace com.mivenia.query.main
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            LogManager.ReadLogSettings();
            Parser.Default.ParseArguments<QueryCmdLineOptions>(args)
                .WithParsed(options => new QueryConsole(options).Run());
        }
    }
}

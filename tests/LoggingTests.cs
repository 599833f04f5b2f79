/*
 * Checks that NoLogContext keeps errors from being logged while it is open and then restores the
 * configured WARN level. It observes logging through the error count that HealthChanged reports.
 */
using com.mivenia.framework.common.logging;
using Xunit;

namespace com.mivenia.tests
{
    public class LoggingTests
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(LoggingTests));

        [Fact]
        public void NoLogContextSilencesLoggingAndRestoresTheLevel()
        {
            LogManager.ReadLogSettings();
            LogManager.ConfigureLogger("com.mivenia", "Warn");
            // -1 means HealthChanged has not fired; any error that reaches the log replaces it
            // with the error count.
            var errors = -1;
            LogManager.HealthChangedHandler counted = (infos, warnings, countErrors) => errors = countErrors;
            LogManager.HealthChanged += counted;
            try
            {
                using (NoLogContext.Silence())
                {
                    Logger.Error("nicht zu sehen");
                    Assert.Equal(-1, errors);
                    // Trace is off inside the context as well.
                    Assert.False(LogManager.IsTraceEnabled);
                }
                Assert.Equal("WARN", LogManager.GetLoggerLevel("com.mivenia"));

                // Info lies below the WARN threshold, so no health change is reported.
                Logger.Info("unter der Schwelle");
                Assert.Equal(-1, errors);
                Logger.Error("zu sehen");
                Assert.True(errors > 0);
            }
            finally
            {
                LogManager.HealthChanged -= counted;
                // Removing the handler and resetting the level in finally keeps a failed assertion
                // from leaving this configuration behind for other tests.
                LogManager.ConfigureLogger("com.mivenia", null);
            }
        }
    }
}

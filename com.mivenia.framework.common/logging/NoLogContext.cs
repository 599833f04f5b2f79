/*
 * Quiets logging for the span of a using block: construction saves the trace flag and the
 * "com.mivenia" logger level, disables trace and events, and sets that level to Error or Off;
 * Dispose restores both saved values and re-enables events.
 */
using System;

namespace com.mivenia.framework.common.logging {
  public class NoLogContext : IDisposable {
    private readonly bool _isTraceEnabled;
    private readonly string _currentLoggerLevel;

    public static NoLogContext Silence() {
      return new NoLogContext(false);
    }

    public static NoLogContext ErrorsOnly() {
      return new NoLogContext(true);
    }

    private NoLogContext(bool logErrors) {
      // Read before being overwritten so Dispose can restore it.
      _isTraceEnabled = LogManager.IsTraceEnabled;
      LogManager.IsTraceEnabled = false;
      LogManager.EventsDisabled = true;

      // Must be captured before ConfigureLogger below replaces it.
      _currentLoggerLevel = LogManager.GetLoggerLevel("com.mivenia");
      LogManager.ConfigureLogger("com.mivenia", logErrors ? "Error" : "Off");
    }

    public void Dispose() {
      LogManager.EventsDisabled = false;
      LogManager.IsTraceEnabled = _isTraceEnabled;
      LogManager.ConfigureLogger("com.mivenia", _currentLoggerLevel);
    }
  }
}

/*
 * Wraps the loggers of this assembly's log4net repository in ILog objects that count infos,
 * warnings and errors only when that level is enabled, raising HealthChanged after each count.
 * TraceEnabledChanged reports whether tracing is on, together with whether any warning or error
 * has been counted. ReadLogSettings configures the repository on its first call and derives
 * tracing from the root level. GetTracer reads that setting at call time to decide whether a
 * Tracer writes entry and exit lines. EventsDisabled silences both events while the counts keep
 * growing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace com.mivenia.framework.common.logging
{
    /// <summary>
    /// The programs' logging front: hands on to log4net, counts infos, warnings and errors for the
    /// status icons, and traces method entry and exit while tracing is on.
    /// </summary>
    public static class LogManager
    {
        public delegate void TraceEnabledChangedHandler(bool isTraceEnabled, bool isTraceWarning, bool isTraceError);
        public delegate void HealthChangedHandler(int countInformations, int countWarnings, int countErrors);

        public static event TraceEnabledChangedHandler TraceEnabledChanged;
        public static event HealthChangedHandler HealthChanged;

        /// <summary>
        /// GetLogger, Hierarchy and the level methods all use this assembly's repository, so levels
        /// set here apply to the loggers handed out.
        /// </summary>
        private static readonly Assembly RepositoryAssembly = typeof(LogManager).Assembly;
        private static bool s_isTraceEnabled;
        /// <summary>
        /// The counters are shared by every Log instance. The shown code only ever increments them,
        /// through Interlocked in Count.
        /// </summary>
        private static int s_infos;
        private static int s_warnings;
        private static int s_errors;

        /// <summary>
        /// While true, neither event fires; counts still grow, so a later CheckLogfiles reports the
        /// full totals.
        /// </summary>
        public static bool EventsDisabled { get; set; }

        public static bool IsTraceEnabled
        {
            get { return s_isTraceEnabled; }
            // The event is raised even when the value does not change.
            set
            {
                s_isTraceEnabled = value;
                RaiseTraceEnabledChanged();
            }
        }

        public static ILog GetLogger(Type type)
        {
            return new Log(log4net.LogManager.GetLogger(RepositoryAssembly, type));
        }

        public static Tracer GetTracer(ILog logger)
        {
            // StackFrame(1) is the method that called GetTracer, which is the scope being traced.
            // It is looked up only while tracing is on; with null, the Tracer writes nothing, even
            // if tracing is turned on later.
            return new Tracer(logger, s_isTraceEnabled ? new StackFrame(1).GetMethod() : null);
        }

        /// <summary>
        /// Full path of a file in the user's private log folder, which is created when missing.
        /// </summary>
        public static string GetPrivateLogfile(string fileName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mivenia", "log");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// Reads log4net.config beside the program; without one, logs infos and above to
        /// &lt;program&gt;.log in the private log folder. Debug level turns tracing on. Only the
        /// first call of a program reads them.
        /// </summary>
        public static void ReadLogSettings()
        {
            var repository = Hierarchy;
            // After the first configuration the repository reports itself as configured, so later
            // calls return without touching the tracing state.
            if (repository.Configured) return;
            var configFile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config"));
            if (configFile.Exists)
            {
                XmlConfigurator.Configure(repository, configFile);
            }
            else
            {
                var layout = new PatternLayout("%date %-5level %logger - %message%newline");
                layout.ActivateOptions();
                // MinimalLock holds the file only while writing, so other processes can append to
                // the same log between writes.
                var appender = new FileAppender
                {
                    File = GetPrivateLogfile(Process.GetCurrentProcess().ProcessName + ".log"),
                    AppendToFile = true,
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = layout
                };
                appender.ActivateOptions();
                BasicConfigurator.Configure(repository, appender);
                repository.Root.Level = log4net.Core.Level.Info;
            }
            // Tracing follows the root level: with Debug or lower it is on; with Info, as in the
            // fallback above, it is off. A null root level leaves it off.
            IsTraceEnabled = repository.Root.Level != null && repository.Root.Level <= log4net.Core.Level.Debug;
        }

        /// <summary>
        /// Tells the listeners how many infos, warnings and errors were logged so far, and whether
        /// tracing is on.
        /// </summary>
        public static void CheckLogfiles()
        {
            RaiseTraceEnabledChanged();
            RaiseHealthChanged();
        }

        /// <summary>
        /// The level set on that logger, or null when it inherits its parent's.
        /// </summary>
        public static string GetLoggerLevel(string loggerName)
        {
            var level = ((Logger)Hierarchy.GetLogger(loggerName)).Level;
            return level == null ? null : level.Name;
        }

        /// <summary>
        /// Sets a logger's level by its log4net name ("Error", "Off", ...); null lets it inherit.
        /// </summary>
        public static void ConfigureLogger(string loggerName, string level)
        {
            ((Logger)Hierarchy.GetLogger(loggerName)).Level = level == null ? null : Hierarchy.LevelMap[level];
        }

        private static Hierarchy Hierarchy
        {
            get { return (Hierarchy)log4net.LogManager.GetRepository(RepositoryAssembly); }
        }

        private static void RaiseTraceEnabledChanged()
        {
            var handler = TraceEnabledChanged;
            // The two flags are derived from the counters at the moment of raising; they are true
            // once at least one warning or error has been logged.
            if (handler != null && !EventsDisabled)
            {
                handler(s_isTraceEnabled, s_warnings > 0, s_errors > 0);
            }
        }

        private static void RaiseHealthChanged()
        {
            var handler = HealthChanged;
            if (handler != null && !EventsDisabled)
            {
                handler(s_infos, s_warnings, s_errors);
            }
        }

        /// <summary>
        /// Handlers run synchronously on the thread that logged the message, so UI listeners must
        /// marshal calls themselves.
        /// </summary>
        private static void Count(ref int counter)
        {
            Interlocked.Increment(ref counter);
            RaiseHealthChanged();
        }

        /// <summary>
        /// Meant for a using block: with a method, it writes "-&gt; name" at debug level when
        /// created and "&lt;- name" when disposed.
        /// </summary>
        public sealed class Tracer : IDisposable
        {
            private readonly ILog _logger;
            private readonly MethodBase _method;

            internal Tracer(ILog logger, MethodBase method)
            {
                _logger = logger;
                _method = method;
                if (_method != null)
                {
                    _logger.Debug("-> " + _method.Name);
                }
            }

            public void Dispose()
            {
                if (_method != null)
                {
                    _logger.Debug("<- " + _method.Name);
                }
            }
        }

        /// <summary>
        /// Messages filtered out by their level do not change the counts, because counting happens
        /// only inside the enabled checks.
        /// </summary>
        private sealed class Log : ILog
        {
            private readonly log4net.ILog _log;

            internal Log(log4net.ILog log)
            {
                _log = log;
            }

            /// <summary>
            /// Debug messages are never counted and raise no event.
            /// </summary>
            public void Debug(string message)
            {
                _log.Debug(message);
            }

            public void Info(string message)
            {
                if (_log.IsInfoEnabled)
                {
                    _log.Info(message);
                    Count(ref s_infos);
                }
            }

            public void InfoFormat(string format, params object[] args)
            {
                if (_log.IsInfoEnabled)
                {
                    _log.InfoFormat(format, args);
                    Count(ref s_infos);
                }
            }

            public void Warn(string message)
            {
                if (_log.IsWarnEnabled)
                {
                    _log.Warn(message);
                    Count(ref s_warnings);
                }
            }

            public void Error(string message)
            {
                if (_log.IsErrorEnabled)
                {
                    _log.Error(message);
                    Count(ref s_errors);
                }
            }
        }
    }
}

// Replacement for MvvmCross 5's logging (IMvxLogProvider / IMvxLog) (stand-in, see README).
// Logs go to System.Diagnostics.Trace, not the console.
using System;
using MvvmCross.Platform.Logging;

namespace MvvmCross.Platform.Logging
{
    public enum MvxLogLevel { Trace, Debug, Info, Warn, Error, Fatal }

    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);
        IMvxLog GetLogFor<T>();
        IMvxLog GetLogFor(string name);
    }

    public static class MvxLogExtensions
    {
        public static void ErrorException(this IMvxLog log, string message, Exception exception, params object[] formatParams)
            => log.Log(MvxLogLevel.Error, () => message, exception, formatParams);

        public static void Error(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Error, () => message, null, args);
        public static void Warn(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Warn, () => message, null, args);
        public static void Info(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Info, () => message, null, args);
    }

    /// <summary>Writes each entry as one line to System.Diagnostics.Trace.</summary>
    public class MvxTraceLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor(Type type) => new TraceLog(type.Name);
        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T));
        public IMvxLog GetLogFor(string name) => new TraceLog(name);

        /// <summary>Shared by the stand-ins' own diagnostics.</summary>
        public static readonly IMvxLog Mvx = new TraceLog("Mvx");

        class TraceLog : IMvxLog
        {
            readonly string _name;
            public TraceLog(string name) { _name = name; }

            public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                if (messageFunc == null) return true;
                var message = messageFunc();
                if (formatParameters != null && formatParameters.Length > 0) message = string.Format(message, formatParameters);
                System.Diagnostics.Trace.WriteLine($"{logLevel} {_name}: {message}{(exception == null ? "" : " " + exception)}");
                return true;
            }
        }
    }
}

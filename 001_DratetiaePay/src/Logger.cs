/*
 * Routes log messages from the library to whoever subscribes to the static Logging event, and
 * ePayConsoleLogger is one ready-made receiver that prints to the console. Every level helper
 * (Fatal, Error, Warning, Info, Debug, Trace) and every Log overload ends in OnLog, which raises
 * the event once per message. Overloads taking params arguments run String.Format first, while
 * plain-message overloads pass the text unchanged. No level filtering happens here, so a
 * subscriber sees every level, and while nobody is subscribed each message is dropped.
 */
using System;

namespace Dratetia.ePay
{
    public class ePayConsoleLogger : IePayLogger
    {
        /// <summary>
        /// Writes one line such as "[Error] Conn - timeout"; a non-null exception goes on the
        /// following line through its ToString, which includes the stack trace.
        /// </summary>
        public void OnLog(LogLevel l, string name, string message, Exception e) {
            Console.WriteLine("[{0}] {1} - {2}", l, name, message);
            if (e != null) Console.WriteLine(e);
        }
    }

    internal static class Logger
    {
        /// <summary>
        /// Static, so one subscriber list is shared by every caller in the process; the handler
        /// shape is LogEventHandler, declared at the bottom of this class.
        /// </summary>
        static public event LogEventHandler Logging;
        static void OnLog(LogLevel lvl, string className, string message, Exception e) {
            // Without a subscriber, messages are discarded silently rather than throwing.
            if (Logging != null) Logging(lvl, className, message, e);
        }

        /// <summary>
        /// The (Exception)null cast steers the call to the overload that formats with an explicit
        /// exception parameter. Without the cast, null could bind as one of the params values
        /// instead.
        /// </summary>
        static public void Log(LogLevel lvl, String className, String messageFormat, params object[] args) {
            Log(lvl, className, messageFormat, (Exception)null, args);
        }
        /// <summary>
        /// A call with only a message, such as Log(lvl, cls, "a {b}"), binds here rather than to
        /// the params overload, so braces are not treated as format items.
        /// </summary>
        static public void Log(LogLevel lvl, String className, string message) {
            Log(lvl, className, message, (Exception)null);
        }
        static public void Log(LogLevel lvl, string className, string message, Exception e) {
            OnLog(lvl, className, message, e);
        }
        /// <summary>
        /// String.Format throws FormatException when the format refers past the supplied arguments,
        /// for example "{0} {1}" with one argument, so a bad format fails the logging call itself.
        /// </summary>
        static public void Log(LogLevel lvl, String className, String messageFormat, Exception e, params object[] args) {
            OnLog(lvl, className, String.Format(messageFormat, args), e);
        }

        /// <summary>
        /// Each level block below repeats the four Log shapes with a fixed LogLevel, following the
        /// same plain-versus-formatted rules.
        /// </summary>
        static public void Fatal(String className, String messageFormat, params object[] args) {
            Fatal(className, messageFormat, (Exception)null, args);
        }
        static public void Fatal(String className, string message) {
            Fatal(className, message, (Exception)null);
        }
        static public void Fatal(String className, string message, Exception e) {
            OnLog(LogLevel.Fatal, className, message, e);
        }
        static public void Fatal(String className, String messageFormat, Exception e, params object[] args) {
            OnLog(LogLevel.Fatal, className, String.Format(messageFormat, args), e);
        }

        static public void Error(String className, String messageFormat, params object[] args) {
            Error(className, messageFormat, (Exception)null, args);
        }
        static public void Error(String className, string message) {
            Error(className, message, (Exception)null);
        }
        static public void Error(String className, string message, Exception e) {
            OnLog(LogLevel.Error, className, message, e);
        }
        static public void Error(String className, String messageFormat, Exception e, params object[] args) {
            OnLog(LogLevel.Error, className, String.Format(messageFormat, args), e);
        }

        static public void Warning(String className, String messageFormat, params object[] args) {
            Warning(className, messageFormat, (Exception)null, args);
        }
        static public void Warning(String className, string message) {
            Warning(className, message, (Exception)null);
        }
        static public void Warning(String className, string message, Exception e) {
            // The Warning helpers report LogLevel.Warn.
            OnLog(LogLevel.Warn, className, message, e);
        }
        static public void Warning(String className, String messageFormat, Exception e, params object[] args) {
            OnLog(LogLevel.Warn, className, String.Format(messageFormat, args), e);
        }

        static public void Info(String className, String messageFormat, params object[] args) {
            Info(className, messageFormat, (Exception)null, args);
        }
        static public void Info(String className, string message) {
            Info(className, message, (Exception)null);
        }
        static public void Info(String className, string message, Exception e) {
            OnLog(LogLevel.Info, className, message, e);
        }
        static public void Info(String className, String messageFormat, Exception e, params object[] args) {
            OnLog(LogLevel.Info, className, String.Format(messageFormat, args), e);
        }

        static public void Debug(String className, String messageFormat, params object[] args) {
            Debug(className, messageFormat, (Exception)null, args);
        }
        static public void Debug(String className, string message) {
            Debug(className, message, (Exception)null);
        }
        static public void Debug(String className, string message, Exception e) {
            OnLog(LogLevel.Debug, className, message, e);
        }
        static public void Debug(String className, String messageFormat, Exception e, params object[] args) {
            OnLog(LogLevel.Debug, className, String.Format(messageFormat, args), e);
        }

        static public void Trace(String className, String messageFormat, params object[] args) {
            Trace(className, messageFormat, (Exception)null, args);
        }
        static public void Trace(String className, string message) {
            Trace(className, message, (Exception)null);
        }
        static public void Trace(String className, string message, Exception e) {
            OnLog(LogLevel.Trace, className, message, e);
        }
        static public void Trace(String className, String messageFormat, Exception e, params object[] args) {
            OnLog(LogLevel.Trace, className, String.Format(messageFormat, args), e);
        }

        /// <summary>
        /// The parameter list matches ePayConsoleLogger.OnLog, so that method has the shape a
        /// subscriber needs.
        /// </summary>
        public delegate void LogEventHandler(LogLevel l, string name, string message, Exception e);
    }
}

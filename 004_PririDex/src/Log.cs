using Dratetia.ePay;
using log4net;
using log4net.Core;
using System;

namespace PririDex
{
    /// <summary> 
    /// .
    /// </summary> 
    public class Log
    {
        /// <summary>
        /// New Dratetia logger.
        /// </summary>
        
        static readonly ILog _logger = LogManager.GetLogger("Albeno.DratetiaSinglPos");

        /// <summary>
        /// .
        /// </summary>
        /// <param name="l">.</param>
        /// <param name="name">.</param>
        /// <param name="format">.</param>
        /// <param name="args">.</param>
        public static void OnLog(LogLevel l, string name, string format, params object[] args)
        {
            // The format string goes through string.Format, so literal braces in it must be
            // doubled.
            OnLog(l, name, string.Format(format, args), (Exception)null);
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="l">.</param>
        /// <param name="name">.</param>
        /// <param name="format">.</param>
        /// <param name="e">.</param>
        /// <param name="args">.</param>
        public static void OnLog(LogLevel l, string name, string format, Exception e, params object[] args)
        {
            OnLog(l, name, string.Format(format, args), e);
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="l">.</param>
        /// <param name="name">.</param>
        /// <param name="message">.</param>
        public static void OnLog(LogLevel l, string name, string message)
        {
            OnLog(l, name, message, (Exception)null);
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="l">.</param>
        /// <param name="name">.</param>
        /// <param name="message">.</param>
        /// <param name="e">.</param>
        public static void OnLog(LogLevel l, string name, string message, Exception e)
        {
            // Maps ePay log levels onto log4net levels. Trace becomes Trace, and unknown levels
            // become Debug.
            Level level;
            switch (l)
            {
                case LogLevel.Info:
                    level = Level.Info;
                    break;
                case LogLevel.Warn:
                    level = Level.Warn;
                    break;
                case LogLevel.Error:
                    level = Level.Error;
                    break;
                case LogLevel.Fatal:
                    level = Level.Fatal;
                    break;
                case LogLevel.Trace:
                    level = Level.Trace;
                    break;
                default:
                    level = Level.Debug;
                    break;
            }
            // Logs under the logger name supplied by the library but in this logger's repository,
            // using LogManager as the caller-location boundary.
            var eventData = new LoggingEvent(typeof(LogManager), _logger.Logger.Repository, name, level, message, e);
            _logger.Logger.Log(eventData);
        }
    }
}

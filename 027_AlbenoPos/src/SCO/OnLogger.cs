/*
 * Gates writes to Logger.Log by level and caches whether each level is enabled. Each level has its
 * own static status that starts at None. The first call for a level reads the matching
 * IsXxxEnabled flag and stores On or Off, and later calls reuse that answer without asking the
 * logger again. The one-argument overloads pass a null exception, and a null exception selects the
 * logger overload that takes no exception.
 */
using System;

namespace Albeno.Pos.SCO
{
    internal class OnLogger
    {
        /// <summary>
        /// The status is cached for the life of the process, so changing the logger's level after
        /// the first call for that level has no effect here.
        /// </summary>
        private static OnLoggerStatus _debugStatus = OnLoggerStatus.None;
        private static OnLoggerStatus _infoStatus = OnLoggerStatus.None;
        private static OnLoggerStatus _warnStatus = OnLoggerStatus.None;
        private static OnLoggerStatus _errorStatus = OnLoggerStatus.None;

        internal static void OnDebugLog(string message)
        {
            OnDebugLog(message, null);
        }

        internal static void OnDebugLog(string message, Exception ex)
        {
            // The check and the assignment are not synchronized, so concurrent first calls may
            // each read the flag and store the same answer.
            if (_debugStatus == OnLoggerStatus.None)
            { _debugStatus = Logger.Log.IsDebugEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off; }

            if (_debugStatus == OnLoggerStatus.On)
            {
                if (ex == null) { Logger.Log.Debug(message); }
                else Logger.Log.Debug(message, ex);
            }
        }

        internal static void OnInfoLog(string message)
        {
            OnInfoLog(message, null);
        }

        internal static void OnInfoLog(string message, Exception ex)
        {
            if (_infoStatus == OnLoggerStatus.None)
            { _infoStatus = Logger.Log.IsInfoEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off; }

            if (_infoStatus == OnLoggerStatus.On)
            {
                if (ex == null) { Logger.Log.Info(message); }
                else Logger.Log.Info(message, ex);
            }
        }

        internal static void OnWarnLog(string message)
        {
            OnWarnLog(message, null);
        }

        internal static void OnWarnLog(string message, Exception ex)
        {
            if (_warnStatus == OnLoggerStatus.None)
            { _warnStatus = Logger.Log.IsWarnEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off; }

            if (_warnStatus == OnLoggerStatus.On)
            {
                if (ex == null) { Logger.Log.Warn(message); }
                else Logger.Log.Warn(message, ex);
            }
        }

        internal static void OnErrorLog(string message, Exception ex)
        {
            if (_errorStatus == OnLoggerStatus.None)
            { _errorStatus = Logger.Log.IsErrorEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off; }

            if (_errorStatus == OnLoggerStatus.On)
            {
                if (ex == null) { Logger.Log.Error(message); }
                else Logger.Log.Error(message, ex);
            }
        }

        internal static void OnErrorLog(string message)
        {
            OnErrorLog(message, null);
        }


    }
}

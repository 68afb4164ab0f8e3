/*
 * Level-gated wrappers over the shared log4net logger. Whether each level is enabled is looked up
 * on first use and cached in a static field. Messages are then written with or without an
 * exception, depending on whether one was passed.
 */
using System;

namespace Albeno.SeniorCardAPI
{
    /// <summary>
    /// None is the default of a static field and means the level has not been checked yet; On and
    /// Off hold the cached answer.
    /// </summary>
    enum OnLoggerStatus
    {
        None = 0,
        On = 1,
        Off = 2
    }

    internal class OnLogger
    {
        private static OnLoggerStatus _debugStatus;
        private static OnLoggerStatus _infoStatus;
        private static OnLoggerStatus _warnStatus;
        private static OnLoggerStatus _errorStatus;

        internal static void OnDebugLog(string message)
        {
            OnDebugLog(message, null);
        }

        internal static void OnDebugLog(string message, Exception ex)
        {
            // The first debug call reads IsDebugEnabled once, and the cached result holds for the
            // rest of the process, so a level changed later in the log4net configuration is not
            // picked up here.
            if (_debugStatus == OnLoggerStatus.None)
                _debugStatus = Logger.Log.IsDebugEnabled ?  OnLoggerStatus.On : OnLoggerStatus.Off;

            if (_debugStatus == OnLoggerStatus.On)
            {
                // A null exception goes to the one-argument overload, so no empty exception is
                // attached to the entry.
                if (ex == null)
                    Logger.Log.Debug(message);
                else
                    Logger.Log.Debug(message, ex);
            }
        }

        internal static void OnInfoLog(string message)
        {
            OnInfoLog(message, null);
        }

        internal static void OnInfoLog(string message, Exception ex)
        {
            // Same one-time cached lookup as the debug path, here for the info level.
            if (_infoStatus == OnLoggerStatus.None)
                _infoStatus = Logger.Log.IsInfoEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off;

            if (_infoStatus == OnLoggerStatus.On)
            {
                if (ex == null)
                    Logger.Log.Info(message);
                else
                    Logger.Log.Info(message, ex);
            }
        }

        internal static void OnWarnLog(string message)
        {
            OnWarnLog(message, null);
        }

        internal static void OnWarnLog(string message, Exception ex)
        {
            // Same one-time cached lookup, here for the warn level.
            if (_warnStatus == OnLoggerStatus.None)
                _warnStatus = Logger.Log.IsWarnEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off;

            if (_warnStatus == OnLoggerStatus.On)
            {
                if (ex == null)
                    Logger.Log.Warn(message);
                else
                    Logger.Log.Warn(message, ex);
            }
        }

        internal static void OnErrorLog(string message, Exception ex)
        {
            // Same one-time cached lookup, here for the error level.
            if (_errorStatus == OnLoggerStatus.None)
                _errorStatus = Logger.Log.IsErrorEnabled ? OnLoggerStatus.On : OnLoggerStatus.Off;

            if (_errorStatus == OnLoggerStatus.On)
            {
                if (ex == null)
                    Logger.Log.Error(message);
                else
                    Logger.Log.Error(message, ex);
            }
        }

        internal static void OnErrorLog(string message)
        {
            OnErrorLog(message, null);
        }
    }
}

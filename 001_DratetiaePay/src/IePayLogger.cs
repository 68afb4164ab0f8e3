/*
 * Severity levels, ordered Trace 1 to Fatal 6, and a callback receiving each log entry.
 */
using System;

namespace Dratetia.ePay
{
    public enum LogLevel
    {
        Trace = 1,
        Debug = 2,
        Info = 3,
        Warn = 4,
        Error = 5,
        Fatal = 6
    }

    public interface IePayLogger
    {
        void OnLog(LogLevel l, string name, string message, Exception e);
    }
}

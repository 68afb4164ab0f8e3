/*
 * Writes a per-day text log of communication with the POS terminal, kept in a Log folder under the
 * application base directory. Standard entries go to std_log_ files and per-character timed
 * entries go to det_log_ files. Each file is named by the date of the timestamp used, so a new
 * file starts each day. Most writers first create the folder, and a three-line header when the
 * day's file is missing, then open, append to and close the file within one call, so no stream
 * stays open between calls. Write entries show a message twice, once as space-separated hex and
 * once as text.
 */
using System;
using System.Text;
using System.IO;

namespace ECR
{
    /// <summary>
    /// Holds only static methods and no fields, so each call builds its file path afresh and shares
    /// no state with other calls.
    /// </summary>
    internal static class EcrLog
    {
        /// <summary>
        /// Appends the caller's message with a millisecond timestamp, then the message and stack
        /// trace of the exception and of each inner exception in turn, outermost first. A null
        /// exception writes only the message line.
        /// </summary>
        internal static void WriteException(string logMessage, Exception e)
        {
            StreamWriter sw;
            DateTime time = DateTime.Now;
            // Named from DateTime.Now, so a call just after midnight goes to the next day's file.
            string logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\std_log_" + time.ToString("yyyy-MM-dd") + ".log";

            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Log"))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Log");
            }
            // The file and its header are created only once per day; later calls skip this and
            // append.
            if (!File.Exists(logFile))
            {
                sw = File.CreateText(logFile);
                using (sw)
                {
                    sw.WriteLine("SYVAFEN SEE - Standard ECR log: " + time.ToString("yyyy-MM-dd"));
                    sw.WriteLine("--------------------------------");
                    sw.WriteLine();
                }
            }
            sw = File.AppendText(logFile);
            using (sw)
            {
                // The explicit "\n" plus WriteLine's own line break leaves a blank line before the
                // exception text.
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " " + logMessage + "\n");
                StringBuilder sb = new StringBuilder();
                while (e != null)
                {
                    sb.AppendLine(e.Message);
                    sb.AppendLine(e.StackTrace);
                    e = e.InnerException;
                }
                sw.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Logs a message as two lines sharing one timestamp, direction and three-digit length. One
        /// line shows each character in hex, and the other shows the text with known control bytes
        /// turned into tags such as &lt;STX&gt;. For example, "AB" gives Len 002, Hex "41 42 " and
        /// ASCII "AB".
        /// </summary>
        internal static void Write(string logMessage, bool directionSending, LogMessageType type)
        {
            string hexString, asciiString, direction = "";

            StreamWriter sw;
            DateTime time = DateTime.Now;
            string logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\std_log_" + time.ToString("yyyy-MM-dd") + ".log";

            int strLen = logMessage.Length;
            hexString = StringToHexString(logMessage);
            // The ASCII conversion turns non-ASCII characters into '?' and upper-cases the whole
            // text, so this line may differ from the exact message; the hex line keeps each
            // character code.
            asciiString = StringByteToString(logMessage, false, true, "ASCII");

            string lenStr = logMessage.Length.ToString();
            // Pads to at least three digits, e.g. 7 becomes "007"; lengths of 1000 or more keep
            // all four digits, since PadLeft never truncates.
            lenStr = lenStr.PadLeft(3, '0');


            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Log"))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Log");
            }
            if (!File.Exists(logFile))
            {
                sw = File.CreateText(logFile);
                using (sw)
                {
                    sw.WriteLine("SYVAFEN SEE - Standard ECR log: " + time.ToString("yyyy-MM-dd"));
                    sw.WriteLine("--------------------------------");
                    sw.WriteLine();
                }
            }
            // directionSending true means the ECR is sending to the POS.
            if (directionSending)
            {
                direction = "ECR => POS";
            }
            else
            {
                direction = "ECR <= POS";
            }

            sw = File.AppendText(logFile);
            using (sw)
            {
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " | " + direction + " | Len: " + lenStr + " | Hex   : " + hexString);
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " | " + direction + " | Len: " + lenStr + " | ASCII : " + asciiString);
            }
        }
        /// <summary>
        /// Works like the overload above, but first rebuilds the framed form of a received MSG-type
        /// message. Its text line shows the raw string, control characters included, with no tag
        /// substitution.
        /// </summary>
        internal static void Write(string logMessage, bool directionSending, LogMessageType type, int lrc)
        {
            string hexString, asciiString, direction = "";

            StreamWriter sw;
            DateTime time = DateTime.Now;
            string logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\std_log_" + time.ToString("yyyy-MM-dd") + ".log";

            int strLen = logMessage.Length;
            // Wraps the body as STX, body, ETX, then the lrc value as a character. For "AB"
            // (strLen 2), STX goes to index 0 giving length 3, ETX goes to index 3 and lrc to
            // index 4, so the logged length is 005. These indexes rely on strLen being taken
            // before any insert.
            if (type == LogMessageType.MSG && directionSending == false)
            {
                logMessage = logMessage.Insert(0, COMChars.STX.ToString());
                logMessage = logMessage.Insert(strLen + 1, COMChars.ETX.ToString());
                logMessage = logMessage.Insert(strLen + 2, ((char)lrc).ToString());
            }
            hexString = StringToHexString(logMessage);

            string lenStr = logMessage.Length.ToString();
            lenStr = lenStr.PadLeft(3, '0');


            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Log"))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Log");
            }
            if (!File.Exists(logFile))
            {
                sw = File.CreateText(logFile);
                using (sw)
                {
                    sw.WriteLine("SYVAFEN SEE - Standard ECR log: " + time.ToString("yyyy-MM-dd"));
                    sw.WriteLine("--------------------------------");
                    sw.WriteLine();
                }
            }
            if (directionSending)
            {
                direction = "ECR => POS";
            }
            else
            {
                direction = "ECR <= POS";
            }

            sw = File.AppendText(logFile);
            using (sw)
            {
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " | " + direction + " | Len: " + lenStr + " | Hex   : " + hexString);
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " | " + direction + " | Len: " + lenStr + " | ASCII : " + logMessage);
            }
        }

        /// <summary>
        /// Writes one line to the detailed log, naming the file and stamping the line with start
        /// rather than the current time. Each character is written in hex with the matching
        /// sendTimeArray entry as a three-digit offset in brackets, e.g. 0x02 with 15 gives
        /// "02[+015] ".
        /// </summary>
        internal static void WriteDetailed(string logMessage, bool directionSending, LogMessageType type, DateTime start, int[] sendTimeArray)
        {
            string direction = "";

            StreamWriter sw;
            string logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\det_log_" + start.ToString("yyyy-MM-dd") + ".log";

            string lenStr = logMessage.Length.ToString();
            lenStr = lenStr.PadLeft(3, '0');


            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Log"))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Log");
            }
            if (!File.Exists(logFile))
            {
                sw = File.CreateText(logFile);
                using (sw)
                {
                    sw.WriteLine("SYVAFEN SEE - Detailed ECR log: " + start.ToString("yyyy-MM-dd"));
                    sw.WriteLine("--------------------------------");
                    sw.WriteLine();
                }
            }
            if (directionSending)
            {
                direction = "ECR => POS";
            }
            else
            {
                direction = "ECR <= POS";
            }


            sw = File.AppendText(logFile);
            using (sw)
            {
                sw.Write(start.ToString("HH:mm:ss.fff") + " | " + direction + " | Len: " + lenStr + " | Hex   : ");
                int i = 0;
                // sendTimeArray must hold at least one entry per character of logMessage, or
                // indexing past its end throws.
                foreach (char c in logMessage)
                {
                    sw.Write(CharToHexString(c) + "[+" + sendTimeArray[i].ToString("d3") + "] ");
                    sw.Write(CharToHexString(c) + " ");
                    i++;
                }
                sw.WriteLine();
            }
        }

        /// <summary>
        /// Logs a single ACK or NAK entry to today's detailed or standard file. Unlike Write, it
        /// skips the folder and header steps, so the Log folder must already exist for the append
        /// to succeed.
        /// </summary>
        internal static void WriteAckNack(string logMessage, bool directionSending, LogMessageType type, bool detailedLogging)
        {
            string hexString, direction = "";

            StreamWriter sw;
            DateTime time = DateTime.Now;
            string logFile;
            if (detailedLogging)
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\det_log_" + time.ToString("yyyy-MM-dd") + ".log";
            }
            else
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\std_log_" + time.ToString("yyyy-MM-dd") + ".log";
            }
            // logMessage must parse as a decimal integer, or int.Parse throws. The value is
            // written in decimal padded to two digits, e.g. "6" becomes "06", and the length is
            // always written as 001.
            hexString = int.Parse(logMessage).ToString().PadLeft(2, '0');


            if (directionSending)
            {
                direction = "ECR => POS";
            }
            else
            {
                direction = "ECR <= POS";
            }

            sw = File.AppendText(logFile);
            using (sw)
            {
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " | " + direction + " | Len: 001" + " | Hex   : " + hexString);
            }

        }

        /// <summary>
        /// Closes a block in the chosen day's file with a separator line.
        /// </summary>
        internal static void WriteEnd(bool detailedLogging)
        {
            StreamWriter sw;
            DateTime time = DateTime.Now;
            string logFile;
            if (detailedLogging)
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\det_log_" + time.ToString("yyyy-MM-dd") + ".log";
            }
            else
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\std_log_" + time.ToString("yyyy-MM-dd") + ".log";
            }

            sw = File.AppendText(logFile);
            using (sw)
            {
                sw.WriteLine("--------------------------------");
            }

        }

        /// <summary>
        /// Writes the timestamped result text followed by a separator, to the detailed or standard
        /// file as detailedLogging selects.
        /// </summary>
        internal static void WriteReturn(string returnValue, bool detailedLogging)
        {
            StreamWriter sw;
            DateTime time = DateTime.Now;
            string logFile;
            if (detailedLogging)
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\det_log_" + time.ToString("yyyy-MM-dd") + ".log";
            }
            else
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + @"Log\std_log_" + time.ToString("yyyy-MM-dd") + ".log";
            }

            sw = File.AppendText(logFile);
            using (sw)
            {
                sw.WriteLine(time.ToString("HH:mm:ss.fff") + " | " + returnValue);
                sw.WriteLine("--------------------------------");
            }

        }


        /// <summary>
        /// Converts the character code to lowercase hex, pads it to two digits and upper-cases it,
        /// e.g. '\n' (10) gives "a", then "0a", then "0A". Codes above 0xFF keep all their digits.
        /// </summary>
        private static string CharToHexString(char c)
        {
            string s = Convert.ToString(Convert.ToInt32(c), 16).PadLeft(2, '0');
            return (s.ToString().ToUpper());
        }
        /// <summary>
        /// Joins each character's uppercase hex code, padded to two digits and followed by a space,
        /// so a non-empty result ends with a trailing space; an empty input gives an empty result.
        /// </summary>
        private static string StringToHexString(string s)
        {
            StringBuilder t = new StringBuilder();
            char[] ch = s.ToCharArray();
            foreach (char c in ch)
            {
                int i = Convert.ToInt32(c);
                string hex = String.Format("{0:X}", i);
                t.Append(hex.PadLeft(2, '0')).Append(" ");
            }
            return (t.ToString().ToUpper());
        }
        /// <summary>
        /// Converts str to ASCII bytes and renders each byte in turn. When
        /// replaceControlCharWithSymbol is set, bytes equal to the COMChars values STX, ETX, ACK,
        /// NAK, FS, FF and CR become tags like &lt;ETX&gt;. All other bytes, and every byte when
        /// the flag is false, are written as two-digit hex when hexa is true, or else decoded one
        /// at a time with the named encoding. A null str returns null.
        /// </summary>
        private static string StringByteToString(string str, bool hexa, bool replaceControlCharWithSymbol, string encoding)
        {
            if (str != null)
            {
                byte[] b = Encoding.ASCII.GetBytes(str);
                StringBuilder s = new StringBuilder(b.Length * 2);
                foreach (byte c in b)
                {
                    if (!replaceControlCharWithSymbol)
                    {
                        if (hexa)
                        {
                            s.AppendFormat("{0:x2}", c);
                        }
                        else
                        {
                            s.Append(Encoding.GetEncoding(encoding).GetString(new byte[] { c }));
                        }
                    }
                    else
                    {
                        if (c == COMChars.STX)
                        {
                            s.Append("<STX>");
                        }
                        else if (c == COMChars.ETX)
                        {
                            s.Append("<ETX>");
                        }
                        else if (c == COMChars.ACK)
                        {
                            s.Append("<ACK>");
                        }
                        else if (c == COMChars.NAK)
                        {
                            s.Append("<NAK>");
                        }
                        else if (c == COMChars.FS)
                        {
                            s.Append("<FS>");
                        }
                        else if (c == COMChars.FF)
                        {
                            s.Append("<FF>");
                        }
                        else if (c == COMChars.CR)
                        {
                            s.Append("<CR>");
                        }
                        else
                        {
                            if (hexa)
                            {
                                s.AppendFormat("{0:x2}", c);
                            }
                            else
                            {
                                s.Append(Encoding.GetEncoding(encoding).GetString(new byte[] { c }));
                            }
                        }
                    }
                }
                // Upper-cases everything, including hex digits, tags and decoded text.
                return (s.ToString().ToUpper());
            }
            else
            {
                return (null);
            }
        }
    }
}

/*
 * Carries the message for a training-mode restriction. EventArgsOnTraining holds either a given
 * text or a built-in default. EventArgsOnTrainingInfo reads that text from any EventArgs.
 */
using System;

namespace Albeno.Pos
{
    internal class EventArgsOnTraining : EventArgs
    {
        private readonly string message = "OPCIJA NIJE DOSTUPNA U MODU OBUKE";

        /// <summary>
        /// The given message replaces the default, even when it is null.
        /// </summary>
        internal EventArgsOnTraining(string message)
        {
            this.message = message;
        }

        internal EventArgsOnTraining() {}

        internal string Message
        {
            get { return message; }
        }
    }

    internal class EventArgsOnTrainingInfo
    {
        private static readonly string message = "OPCIJA NIJE DOSTUPNA U MODU OBUKE";

        /// <summary>
        /// A null argument or any EventArgs that is not EventArgsOnTraining makes this line throw.
        /// The catch then returns the default text instead.
        /// </summary>
        internal static string Message(EventArgs e)
        {
            try
            {
                return ((EventArgsOnTraining)e).Message;
            }
            catch
            {
                return message;
            }

        }
    }
}

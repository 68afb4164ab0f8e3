/*
 * A plain holder for the header, message and footer of a validation failure; each property reads
 * and writes its own field with no checks.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.UI.Forms
{
    public class ValidationFailureMessage
    {
        private string header;
        private string message;
        private string footer;

        public String Header
        {
            get { return header;}
            set { header = value;}
        }

        public String Message
        {
            get { return message;}
            set { message = value;}
        }

        public String Footer
        {
            get { return footer;}
            set { footer = value;}
        }

    }
}

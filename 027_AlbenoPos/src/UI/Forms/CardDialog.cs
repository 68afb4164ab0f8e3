/*
 * Collects a masked entry of 3 to 20 characters through the TextDialog base, keeping only digits.
 * Letters are swallowed, and an '=' makes every following digit be dropped until a delete clears
 * that state.
 */
using System.Windows.Forms;

using System.Drawing;



namespace Albeno.Pos.UI.Forms
{
    internal class CardDialog : TextDialog {
        public CardDialog(string message, string title) : base(message, title) {
            InitializeComponent();
            Initialize();
            return;
        }


        private void Initialize() {
            SetInputLengthRange(3, 20);
            this.Password = true;
            return;
        }


        /// <summary>
        /// Every special key reports handled. Only '=' changes state.
        /// </summary>
        protected override bool OnSpecial(char character) {
            if(character == '=') {
                this.ignore = true;
            }
            return true;
        }


        protected override bool OnDigit(char digit) {
            if(false == this.ignore) {
                return base.OnDigit(digit);
            }
            return true;
        }


        protected override bool OnLetter(char letter) {
            return true;
        }


        protected override bool OnDelete() {
            this.ignore = false;
            return base.OnDelete();
        }


        /// <summary>
        /// Set by '=' and cleared only by OnDelete; while set, digits are consumed without reaching
        /// the base.
        /// </summary>
        private bool ignore;

        protected override void Dispose(bool disposing) {
            if(disposing && (null != components)) components.Dispose();
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "CardDialog";
        }
    }
}

/*
 * Shows a modal list of loyalty choices and reports the one picked through Result. The constructor
 * fills the list from a dictionary and keys each row by the enum member's name. list_Selected
 * records the current row's code, and the choose button parses that code back into the enum before
 * closing. The end button and Escape close with None, Enter acts as choose, and Up and Down move
 * the selection. Callers read Result after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    partial class LoyaltyButtonChoice : Albeno.Pos.UI.Forms.Base
    {


        public LoyaltyButtonChoice( int headerPtr , Dictionary<LoyaltyButtonChoiceType, string> listOfChoise ) 
        {
            InitializeComponent();

            InitializeList( listOfChoise );

            this.header.Ptr = headerPtr;
        }

        private void InitializeList( Dictionary<LoyaltyButtonChoiceType, string> listOfChoise )
        {            

            foreach ( KeyValuePair<LoyaltyButtonChoiceType, string> pair in listOfChoise )
            {
                // The row code is the enum member's name, which is what lets buttonChoose_Click
                // turn it back into the value with Enum.TryParse.
                this.list.Add( pair.Key.ToString() , pair.Value );
            }

            // The first row is preselected, so Enter right away works on a row.
            this.list.SelectFirst();
        }

        private void buttonChoose_Click( object sender , EventArgs e )
        {
            result = LoyaltyButtonChoiceType.None;

            Enum.TryParse<LoyaltyButtonChoiceType>( selectedCode , out result );

            this.Close();
        }

        private void buttonEnd_Click( object sender , EventArgs e )
        {
            result = LoyaltyButtonChoiceType.None;
            this.Close();
        }

        private void list_Selected( object sender , EventArgs e )
        {
            this.selectedCode = this.list.SelectedCode;
        }

        protected override bool OnArrow( Keys keys )
        {
            switch ( keys )
            {
                case Keys.Up:
                    list.SelectPrevious();
                    return true;
                case Keys.Down:
                    list.SelectNext();
                    return true;
            }

            return false;
        }
        protected override bool OnEscape()
        {
            this.buttonEnd_Click( null , null );
            return false;
        }
        protected override bool OnEnter()
        {
            this.buttonChoose_Click( null , null );
            return false;
        }

        public string SelectedCode => this.selectedCode;
        public LoyaltyButtonChoiceType Result => this.result;

        


    }
}

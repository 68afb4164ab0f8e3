/*
 * A DataSet that also carries an error message and an error state, so callers get result tables
 * and failure details in one object.
 */
using System.Data;

namespace Albeno.Pos.Hosts
{
    public class DataSetErrorInfo : DataSet
    {
        private string _errormessage = string.Empty;
        private ErrorState _errorstate;

        public string ErrorMessage
        {
            get { return this._errormessage; }
            set { this._errormessage = value; }
        }

        public ErrorState ErrorState
        {
            get { return this._errorstate; }
            set { this._errorstate = value; }
        }

    }
}

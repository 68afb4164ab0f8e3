/*
 * Base for the terminal commands. Callers add named values that Execute reads from a Hashtable,
 * and the response Execute builds is exposed as an object.
 */
using System.Collections;

namespace Albeno.HypercomAsseco
{
    internal class Command
    {
        protected IDictionary parameters;
        protected IAuthorisationResponse responseValue;

        public Command()
        {
            parameters = new Hashtable();
        }

        public void AddParameter(string name, object value)
        {
            // Adding a name again replaces its earlier value.
            parameters[name] = value;
        }

        public object ResponseValue
        {
            get { return responseValue; }
        }
    }
}

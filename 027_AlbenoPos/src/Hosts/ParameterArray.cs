/*
 * Holds one named parameter value as a mutable pair. With the parameterless constructor, the name
 * starts as an empty string and the value as null.
 */
namespace Albeno.Pos.Hosts
{
    public class ParameterArray
    {
        private string parametername = string.Empty;
        private object parameterValue;

        public ParameterArray()
        {
        }

        public ParameterArray(string _parameterName, object _parameterValue)
        {
            this.parametername = _parameterName;
            this.parameterValue = _parameterValue;
        }

        public string ParameterName
        {
            get { return this.parametername; }
            set { this.parametername = value; }
        }

        public object ParameterValue
        {
            get { return this.parameterValue; }
            set { this.parameterValue = value; }
        }


    }
}

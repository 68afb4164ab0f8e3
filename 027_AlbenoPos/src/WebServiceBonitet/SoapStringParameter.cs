namespace WebServiceBonitet
{
    /// <summary>
    /// One element of the SOAP body: the parameter's name and its text.
    /// </summary>
    class SoapStringParameter
    {
        private readonly string name;
        private readonly string value;

        internal SoapStringParameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Value
        {
            get { return this.value; }
        }
    }
}

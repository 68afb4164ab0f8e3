namespace Albeno.Pos.Hosts
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Rewrites the first attribute of every matching element and saves the file; any error gives
    /// false.
    /// </summary>
    class ModifierXML : IModifierXML
    {
        /// <summary>
        /// Module for editing config files in an application directory
        /// </summary>
        /// <param name="file">file name (eg. file.exe.config or file.xml)</param>
        /// <param name="elements">elements number (eg. <add key="SelectedUnit" value="Unit1" /> >> elements = new List(string>() { "add" } </param>
        /// <param name="value">New value</param>
        public bool Modify(string file, IList<string> elements, string value)
        {
            try
            {
                // The path is relative to the application base directory, which already ends with
                // a separator.
                string configFile = AppDomain.CurrentDomain.BaseDirectory + @file;
                XDocument xdoc = XDocument.Load(configFile);
                IEnumerable<XElement> setting = null;

                foreach (var element in elements)
                {
                    if (setting == null)
                    {
                        // The first name must match the root element; each later name goes one
                        // level deeper.
                        setting = xdoc.Elements(element);
                        continue;
                    }

                    setting = setting.Elements(element);
                }

                if (setting != null)
                {
                    foreach (XElement set in setting)
                    {
                        // The first attribute is changed whatever its name, so for an add element
                        // with key before value the key would be overwritten. An element with no
                        // attributes throws, so the method returns false.
                        var attr = set.FirstAttribute;
                        attr.Value = value;
                    }
                }

                // The file is saved even when no element matched, or when the list of names is
                // empty.
                xdoc.Save(configFile);
                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }
    }
}

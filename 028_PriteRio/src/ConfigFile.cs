/*
 * Reads the POS register number from the ptr attribute of the setup root element in an XML file
 * next to the application, falling back to 1 on any failure.
 */
using System;
using System.Xml;
using System.IO;

namespace PriteRio
{
    public class ConfigFile
    {

        XmlDocument document;

        private readonly string setupFile = "Albeno.Pos.setup";

        public ConfigFile()
        {
            document = new XmlDocument();
        }

        public void ReadFile(IReadPosConfiguration readPosConfiguration)
        {
            try
            {
                // The path is relative to the application base directory, not to the current
                // working directory.
                document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setupFile));

                XmlElement a = (XmlElement)document.SelectSingleNode("/" + ConfigFileAttributes.GetNodeSetupRoot);
                readPosConfiguration.PosNumber = int.Parse(a.GetAttribute(ConfigFileAttributes.GetAttributeSetupPtrRegisterNo));
             }
            catch(Exception e)
            {
                // Any failure, such as a missing file, malformed XML, an absent setup element or a
                // non-numeric ptr, sets PosNumber to 1 and is logged rather than thrown.
                DefaultValues(readPosConfiguration);
                Logger.Log.Error("Exception has been detected while attempting to read setup file " + setupFile + ".", e);
            }

        }

        private void DefaultValues(IReadPosConfiguration readPosConfiguration)
        {
            readPosConfiguration.PosNumber = 1;
        }
    }
}

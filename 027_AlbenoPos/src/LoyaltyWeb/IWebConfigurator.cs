/*
 * Declares converted credentials, an Encrypted and Decrypted string pair, splitting text into rows
 * of a given width, and joining a data source into one string.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.LoyaltyWeb
{
    public interface IWebConfigurator
    { 
        string UserNameConverted { get; }
        string PasswordConverted { get; }
  
        string Encrypted(string text);
        string Decrypted(string text);
        StringCollection ParameterSplitter(string fulltext, int rowwidth);
        string Concatenate(object datasource);
    }
}

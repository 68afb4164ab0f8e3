/*
 * Modify takes a file, a list of elements and a value, and returns a bool.
 */
namespace Albeno.Pos.Hosts;
using System.Collections.Generic;

interface IModifierXML
    {
        bool Modify(string file, IList<string> elements, string value);
    }

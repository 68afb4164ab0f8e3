using System.Collections.Generic;

namespace Albeno.Pos.Validation
{
    /// <summary>
    /// ExtractArray and ExtractControl both read the same input string: ExtractArray returns its
    /// digits and ExtractControl its control digit.
    /// </summary>
    interface IDigitsExtractor
    {
        /// <summary>
        /// Extracts the array.
        /// </summary>
        /// <param name="input">The input.</param>
        IList<byte> ExtractArray(string input);


        /// <summary>
        /// Extracts the control.
        /// </summary>
        /// <param name="input">The input.</param>
        byte ExtractControl(string input);    
    }
}

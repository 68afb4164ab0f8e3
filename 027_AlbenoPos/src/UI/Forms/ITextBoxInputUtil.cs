using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Text box input helpers given as a list, a buffer string, and the keyboard type.
    /// </summary>
    internal interface ITextBoxInputUtil
    { 
        IList<TextBoxInputHelper> GetDictionary { get; }
        string GetBuffer();
        TextBoxInputKeyboardType InputKeyboardType { get; }
    }
}

namespace Albeno.Pos
{
    /// <summary>
    /// Named entries of UI.Strings.List: the number after "f" is the entry's index.
    /// </summary>
    internal enum UIStringsConstant
    {
        f185_New_line = 185
    }
}

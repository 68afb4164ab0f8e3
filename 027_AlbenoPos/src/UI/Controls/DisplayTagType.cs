namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Display tags for cards, online fiscalization info and training mode, numbered 0 to 2.
    /// </summary>
    public enum DisplayTagType
    { 
        Cards = 0,
        FiscalizationOnLineInfo = 1,
        TrainingMode = 2
    }
}

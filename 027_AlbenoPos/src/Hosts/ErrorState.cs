namespace Albeno.Pos.Hosts;

    /// <summary>
    /// Int-backed states from Normal, which is 0 and the default value, through System at 4.
    /// </summary>
    public enum ErrorState : int
    {
        Normal = 0,
        Dialog = 1,
        Error = 2,
        Warning = 3,
        System = 4,
    };  // public use only

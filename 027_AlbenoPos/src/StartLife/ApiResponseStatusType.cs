namespace Albeno.Pos.StartLife
{
    /// <summary>
    /// API response statuses, from Null at 0 through Ok, OkPartial, Warning and Repeat to Error at
    /// 5.
    /// </summary>
    public enum ApiResponseStatusType
    {
        Null = 0, 
        Ok = 1,
        OkPartial = 2,
        Warning = 3,
        Repeat = 4,   
        Error = 5
    }
}

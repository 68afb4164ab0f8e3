/*
 * Three-state SQL result code: SqlOk, SqlNotOk or SqlNone, valued 0 to 2.
 */
namespace VR_API.ENUM
{
    public enum VReceiptSqlErrorType
    {
        SqlOk=0,
        SqlNotOk=1,
        SqlNone =2
    }
}

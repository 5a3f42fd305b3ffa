namespace GARTATRO.Enums
{
    /// <summary>Configuration log action ids (tblConfigLog.actionid: 2 add, 3 delete), as credentials and cloud scanning targets log them.</summary>
    public enum LogStatus
    {
        Success = 2,
        Delete = 3
    }
}

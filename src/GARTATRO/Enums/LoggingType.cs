namespace GARTATRO.Enums
{
    /// <summary>Configuration log action id (tblConfigLog.actionid: 2 add), as workgroup scanning targets log it.</summary>
    public enum LoggingType
    {
        Insert = 2
    }
}

namespace GARTATRO.Enums
{
    /// <summary>Configuration log action ids (tblConfigLog.actionid: 1 change, 2 add, 3 delete), as the help desk users and teams log them.</summary>
    public enum LogTypes
    {
        Edit = 1,
        Add = 2,
        Remove = 3
    }
}

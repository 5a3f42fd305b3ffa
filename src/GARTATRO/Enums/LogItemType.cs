namespace GARTATRO.Enums
{
    /// <summary>Configuration log action ids (tblConfigLog.actionid: 1 change, 2 add, 3 delete), as deployment logs them.</summary>
    public enum LogItemType
    {
        Modify = 1,
        Add = 2,
        Delete = 3
    }
}

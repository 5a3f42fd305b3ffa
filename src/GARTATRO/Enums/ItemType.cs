namespace GARTATRO.Enums
{
    /// <summary>Configuration log action ids (tblConfigLog.actionid: 1 change, 2 add, 3 delete) named by what is logged: a deleted asset.</summary>
    public enum ItemType
    {
        Assets = 3
    }
}

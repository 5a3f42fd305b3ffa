namespace GARTATRO.Enums
{
    /// <summary>Configuration log action ids (tblConfigLog.actionid: 1 change, 2 add, 3 delete), as the e-mail settings log them.</summary>
    public enum ActionType
    {
        Update = 1,
        Insert = 2,
        Delete = 3
    }
}

namespace GARTATRO.Enums
{
    /// <summary>
    /// Configuration log action ids (tblConfigLog.actionid: 1 change, 2 add, 3 delete), as scanning
    /// exclusions and imports log them: an added exclusion is Config, an import is System (1, as the
    /// import of IP locations logs it).
    /// </summary>
    public enum LogCategories
    {
        System = 1,
        Config = 2,
        Delete = 3
    }
}

namespace GARTATRO.Enums
{
    /// <summary>
    /// Configuration log action ids (tblConfigLog.actionid: 1 change, 2 add, 3 delete) under the names
    /// the pages log them with. Batch scanning adds and deletes nothing and is logged as a change.
    /// </summary>
    public enum LogType
    {
        Change = 1,
        Edit = 1,
        LOG_UPDATE_ITEM = 1,
        BatchScanning = 1,
        Add = 2,
        LOG_NEW_ITEM = 2,
        AssetOrScanningTarget = 2,
        Delete = 3,
        ItemDelete = 3,
        LOG_DELETED_ITEM = 3
    }
}

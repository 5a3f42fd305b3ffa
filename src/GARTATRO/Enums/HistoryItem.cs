namespace GARTATRO.Enums
{
    /// <summary>A column of a ticket's history row (htblhistory), named as the column.</summary>
    public enum HistoryItem
    {
        Action,
        AgentID,
        AgentID2,
        NoteID,
        Status,
        Type,
        UserID2,
        UserID3
    }
}

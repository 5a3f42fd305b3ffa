namespace GARTATRO.Enums
{
    /// <summary>The htblhistory columns a ticket's history row can carry besides its ticket, type and user.</summary>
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

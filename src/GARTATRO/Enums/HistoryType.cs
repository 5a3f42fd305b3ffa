namespace GARTATRO.Enums
{
    /// <summary>What a ticket's history row (htblhistory.typeid) tells of.</summary>
    public enum HistoryType
    {
        SubscriberAdded = 10,
        Subscriberremoved = 11,
        TimeWorkedEdited = 12,
        TimeWorkedRemoved = 13,
        UserTransfer = 14,
        AgentTransferClient = 15,
        AgentTransferAgent = 16
    }
}

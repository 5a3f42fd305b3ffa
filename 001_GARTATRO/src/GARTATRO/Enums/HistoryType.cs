namespace GARTATRO.Enums
{
    /// <summary>What a ticket's history row tells (htblhistory.typeid).</summary>
    public enum HistoryType
    {
        AgentTransferAgent = 1,
        AgentTransferClient,
        SubscriberAdded,
        Subscriberremoved,
        TimeWorkedEdited,
        TimeWorkedRemoved,
        UserTransfer
    }
}

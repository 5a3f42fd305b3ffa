namespace GARTATRO.Enums
{
    /// <summary>How the scanning service reaches a target of the scan queue (tsysscanqueue.Type): by ping or by port scan.</summary>
    public enum AgentType
    {
        PING = 1,
        PortScan = 2
    }
}

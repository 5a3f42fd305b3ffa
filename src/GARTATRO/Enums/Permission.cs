namespace GARTATRO.Enums
{
    /// <summary>The rights a web user's roles grant; WebUser.IsInRole and CheckRoleRedirect test them.</summary>
    public enum Permission
    {
        AccessAllTickets,
        AccessAssetManagement,
        AccessUptimeInformation,
        AddComments,
        AddDocs,
        AdminTab,
        AlterClient,
        AlterSubscribers,
        Change_Users,
        Deployment,
        EditConfiguration,
        EditData,
        EditReports,
        LimitedAccess,
        PerformTicketActions,
        Rescan,
        Sysadmin,
        System_configuration,
        Tab,
        ViewLicenseKeys,
        WakeOnLan
    }
}

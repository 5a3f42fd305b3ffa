/*
 * Keeps PowerShell scripts as string constants that are run in a PowerShell runspace to read
 * Exchange data. Most scripts share one frame. It mutes errors and warnings and loads the Exchange
 * management snap-in if it is registered. It then makes one unchecked Get-ExchangeServer call,
 * impersonates with $credentials, runs a body inside Try/Catch/Finally, and restores the two
 * preferences. Bodies write the shared Splitter object, with its Title set, ahead of each result
 * set. Some constants are fragments rather than whole scripts, and the complete scripts contain
 * their text joined in order. The LDAP server query and GetExchangeData each have their own shape.
 */
using System;

namespace Ralvorix.Service.Domain.Exchange
{
    /// <summary>
    /// Holds PowerShell script text only and is not exposed to COM. Scripts that use the snap-in
    /// expect a runspace variable $credentials, which they pass to
    /// [Ralvorix.PowerShell.Util]::ImpersonateUser. Each result set is preceded by a 'Splitter'
    /// object whose Title names the set, so a reader can split the output stream by those markers.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ExchangeScripts
    {
        /// <summary>
        /// The text has a space before and after it, so it can be concatenated between fragments
        /// and still stay a separate pair of arguments. Appended after
        /// GetExchangeServerMailboxes000, which ends with 'Get-Mailbox -Server $Server', it
        /// produces 'Get-Mailbox -Server $Server -ResultSize Unlimited '.
        /// GetExchangeServerMailboxes001 then adds the newline and closing brace. That joined text
        /// is the mailbox loop that the Unlimited mailbox scripts carry inline.
        /// </summary>
        public const string ResultSizeUnlimited = " -ResultSize Unlimited ";
        /// <summary>
        /// Queries Active Directory directly, needs neither the snap-in nor $credentials, and runs
        /// as whatever identity the runspace already has. It reads configurationNamingContext from
        /// RootDSE and searches that partition for msExchExchangeServer objects. For each
        /// networkaddress value that matches 'ncacn_ip_tcp', it emits an object whose single 'fqdn'
        /// property is the second colon-separated segment, so 'ncacn_ip_tcp:srv1' gives 'srv1'. A
        /// server with two matching values yields two objects, and a server with none yields
        /// nothing. No Splitter is written, so the output holds only these objects.
        /// </summary>
        public const string GetExchangeServersFromLdap =
            @"#GetExchangeServersFromLdap
                                                        $oConfig = ([ADSI]""LDAP://RootDse"").configurationNamingContext
                                                        $oSearch =  New-Object System.DirectoryServices.DirectorySearcher([ADSI]""LDAP://$oConfig"")
                                                        $oSearch.Filter = ""(&(objectCategory=msExchExchangeServer)(objectClass=msExchExchangeServer))""
                                                        $results = $oSearch.FindAll();
                                                        $resultsTable = New-Object 'System.Collections.Generic.List[System.Object]';

                                                        foreach ($item in $results ) {
                                                            $item.Properties.networkaddress | % {
                                                                if ($_ -match ""ncacn_ip_tcp"") {
                                                                    $obj = [PSCustomObject]@{
                                                                        'fqdn' = $_.split("":"")[1]
                                                                    }
                                                                    $resultsTable.add($obj)
                                                                }
                                                            }
                                                        }

                                                        $resultsTable";
        /// <summary>
        /// Opening half of the common frame. It leaves If ($Snapin), If ($?) and Try open, so it
        /// parses only once a body and then PostExchangeScript follow it, and that body runs
        /// impersonated. Setting both preferences to 0 (SilentlyContinue) hides non-terminating
        /// errors, so Catch sees only terminating ones. If the snap-in is not registered, nothing
        /// below runs and the script writes no output at all. $? reports whether Add-PSSnapin
        /// succeeded. The Get-ExchangeServer call assigns its result to $null and swallows any
        /// exception, so it cannot end the script or add output.
        /// </summary>
        private const string PreExchangeScript = @"
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        ";
        /// <summary>
        /// Closing half of the frame, matched brace for brace to PreExchangeScript. A terminating
        /// error in the body becomes a returned message string. Finally disposes the object from
        /// ImpersonateUser both after normal completion and after that Return, and skips disposal
        /// when $Impersonation is null. A failed Add-PSSnapin returns a message built from
        /// $Error[0]. The two preference restores sit after the outer If, so they run only when
        /// control reaches the end. Each Return above exits the script before reaching them.
        /// </summary>
        private const string PostExchangeScript = @"
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        public const string GetThrottlingPolicy = @"#GetThrottlingPolicy
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        
            $LsAutoFixThrottlingPolicy = $False
            $LsRCAMaxThreshold = 40
            $LsThrottlingPolicyName = 'RalvorixThrottlingPolicy'


            $LsUserName = '@LSCREDENTIAL'
            $LsGlobalPolicyScopeName = 'Global'                     

            try
            {
                $ThrottlingPolicyAssociation = Get-ThrottlingPolicyAssociation -Identity $LsUserName
                If($ThrottlingPolicyAssociation -and $ThrottlingPolicyAssociation.ThrottlingPolicyId)
                {
                    try
                    {
                        $ActiveThrottlingPolicy = Get-ThrottlingPolicy -Identity $ThrottlingPolicyAssociation.ThrottlingPolicyId
                    }
                    Catch
                    {
                        Return ""Error getting throttling policy for user "" + $LsUserName + "": "" + $_.Exception.Message
                    }
                }
                Else
                {
                    try
                    {
                        $ActiveThrottlingPolicy = Get-ThrottlingPolicy | Where ThrottlingPolicyScope -eq $LsGlobalPolicyScopeName | Select-Object -First 1
                    }
                    Catch
                    {
                        Return ""Error getting global policy: "" + $_.Exception.Message
                    }
                }

                #These lines are to auto fix the permissions of throttling at the customer's... 
                #A bit intrusive... better to log it first and give manual support
                if($LsAutoFixThrottlingPolicy -and $ActiveThrottlingPolicy.RCAMaxConcurrency -lt $LsRCAMaxThreshold)
                {
                   ##current throttling policy isn't sufficient, get/create the LsNoThrottlingPolicy and associate it with the scanning user
                    $LsThrottlingPolicy = Get-ThrottlingPolicy $LsThrottlingPolicyName
                    if( ! $LsThrottlingPolicy)
                    {
                        try
                        {
                            $LsThrottlingPolicy = New-ThrottlingPolicy -Name $LsThrottlingPolicyName –IsServiceAccount:$true -RCAMaxConcurrency Unlimited -RcaMaxBurst unlimited -RcaRechargeRate unlimited -RcaCutoffBalance unlimited -EWSMaxConcurrency Unlimited -EWSMaxSubscriptions Unlimited -CPAMaxConcurrency Unlimited -EwsCutoffBalance Unlimited -EwsMaxBurst Unlimited -EwsRechargeRate Unlimited -DiscoveryMaxConcurrency Unlimited
                        }
                        Catch
                        {
                            Return ""Error creating policy "" + $LsThrottlingPolicyName + "": "" + $_.Exception.Message
                        }
                    }
                    try
                    {
                        Set-ThrottlingPolicyAssociation -Identity $LsUserName -ThrottlingPolicy $LsThrottlingPolicyName
                    }
                    Catch
                    {
                        Return ""Error associating policy "" + $LsThrottlingPolicyName + "" to user "" + $LsUserName + "": "" + $_.Exception.Message
                    }
                    $ActiveThrottlingPolicy = $LsThrottlingPolicy
                }
                $ActiveThrottlingPolicy
            }
            Catch
            {
                Return ""Error getting throttling policy assoicated to user "" + $LsUserName + "": "" + $_.Exception.Message
            }
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// The smallest full script: the shared frame around a body that sets the marker Title to
        /// 'Servers', writes the marker, then writes every Get-ExchangeServer result under the
        /// impersonated identity. A reader therefore sees one of three things. It sees one marker
        /// followed by server objects, or a lone message string if the snap-in fails to load, or
        /// nothing when the snap-in is unregistered. The marker is written before the cmdlet runs,
        /// so after a terminating error the 'Servers' marker still stands ahead of the returned
        /// message.
        /// </summary>
        public const string GetExchangeServers = @"#GetExchangeServers
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        
                $Splitter.Title= 'Servers'
                $Splitter
                Get-ExchangeServer                
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Body fragment for the mailbox scripts, placed right after PreExchangeScript. It stores
        /// Get-ExchangeServer in $Servers so later fragments loop over the same list. It writes the
        /// 'Servers' marker and list, then the 'Mailboxes' marker, and opens a foreach over the
        /// servers. The text stops right after 'Get-Mailbox -Server $Server' with the loop still
        /// open. Whatever is concatenated next, such as ResultSizeUnlimited, becomes arguments of
        /// that call, and GetExchangeServerMailboxes001 must follow to close the brace.
        /// </summary>
        public const string GetExchangeServerMailboxes000 = @"
                $Servers = Get-ExchangeServer
                $Splitter.Title= 'Servers'
                $Splitter
                $Servers

                $Splitter.Title= 'Mailboxes'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-Mailbox -Server $Server";
        /// <summary>
        /// Closes the foreach that GetExchangeServerMailboxes000 leaves open and clears $Server, so
        /// the loop variable does not carry the last server into the text that follows. It must
        /// come after 000 and any extra Get-Mailbox arguments; on its own, its leading brace is
        /// unbalanced. In the joined scripts it sits between the mailbox loop and the statistics
        /// fragment, which starts a fresh foreach over the same $Servers.
        /// </summary>
        public const string GetExchangeServerMailboxes001 = @"
                }
                $Server = $Null
            ";
        /// <summary>
        /// Statistics fragment, placed after GetExchangeServerMailboxes001, which relies on
        /// $Servers and $Splitter set earlier in the same script. PowerShell variable names are
        /// case-insensitive, so $splitter and $Splitter are the same object. For each server it
        /// writes the Get-MailboxStatistics results whose DisconnectReason is null or anything
        /// other than 'Disabled'. An entry marked 'SoftDeleted' is kept and one marked 'Disabled'
        /// is dropped. Results from all servers fall under the single 'MailboxStatistics' marker.
        /// The fragment closes its own loop, so PostExchangeScript can follow directly.
        /// </summary>
        public const string GetExchangeServerMailboxStatistics000 = @"
                $splitter.Title= 'MailboxStatistics'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-MailboxStatistics -Server $Server | Where  { $_.DisconnectReason -eq $null -or $_.DisconnectReason -ne 'Disabled'}
                }
                $Server = $Null
            ";
        /// <summary>
        /// Inline join of PreExchangeScript, the three mailbox fragments with ResultSizeUnlimited
        /// between 000 and 001, and PostExchangeScript. Output comes in three parts, each after its
        /// marker. 'Servers' is followed by the servers. 'Mailboxes' is followed by each server's
        /// mailboxes, uncapped. 'MailboxStatistics' is followed by the filtered statistics. Both
        /// loops walk the same $Servers captured once, so two servers mean two Get-Mailbox calls
        /// and two Get-MailboxStatistics calls. With no servers, the three markers still appear
        /// back to back.
        /// </summary>
        public const string GetExchangeServerMailboxesUnlimitedMailboxStatistics = @"#GetExchangeServerMailboxesUnlimitedMailboxStatistics
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        
                $Servers = Get-ExchangeServer
                $Splitter.Title= 'Servers'
                $Splitter
                $Servers

                $Splitter.Title= 'Mailboxes'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-Mailbox -Server $Server -ResultSize Unlimited 
                }
                $Server = $Null
            
                $splitter.Title= 'MailboxStatistics'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-MailboxStatistics -Server $Server | Where  { $_.DisconnectReason -eq $null -or $_.DisconnectReason -ne 'Disabled'}
                }
                $Server = $Null
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Same layout and output order as GetExchangeServerMailboxesUnlimitedMailboxStatistics,
        /// but Get-Mailbox carries no -ResultSize argument. Each per-server call therefore returns
        /// at most the cmdlet's default number of mailboxes. The cap applies per call, so with
        /// three servers, up to three default-sized batches appear under the 'Mailboxes' marker.
        /// Get-MailboxStatistics has no size argument in either variant, so the statistics section
        /// is built the same way in both.
        /// </summary>
        public const string GetExchangeServerMailboxesLimitedMailboxStatistics = @"#GetExchangeServerMailboxesLimitedMailboxStatistics
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        
                $Servers = Get-ExchangeServer
                $Splitter.Title= 'Servers'
                $Splitter
                $Servers

                $Splitter.Title= 'Mailboxes'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-Mailbox -Server $Server
                }
                $Server = $Null
            
                $splitter.Title= 'MailboxStatistics'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-MailboxStatistics -Server $Server | Where  { $_.DisconnectReason -eq $null -or $_.DisconnectReason -ne 'Disabled'}
                }
                $Server = $Null
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Apart from its leading comment line, the text matches
        /// GetExchangeServerMailboxesUnlimitedMailboxStatistics: Get-Mailbox runs with -ResultSize
        /// Unlimited, and the statistics section follows the mailboxes. The output therefore has
        /// the same three markers in the same order, and the same splitting logic reads it. None of
        /// these constants refers to another, so an edit to the shared frame or loops has to be
        /// repeated in every copy.
        /// </summary>
        public const string GetExchangeServerMailboxesLimited = @"#GetExchangeServerMailboxesLimited
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        
                $Servers = Get-ExchangeServer
                $Splitter.Title= 'Servers'
                $Splitter
                $Servers

                $Splitter.Title= 'Mailboxes'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-Mailbox -Server $Server -ResultSize Unlimited 
                }
                $Server = $Null
            
                $splitter.Title= 'MailboxStatistics'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-MailboxStatistics -Server $Server | Where  { $_.DisconnectReason -eq $null -or $_.DisconnectReason -ne 'Disabled'}
                }
                $Server = $Null
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Same layout as the other server/mailbox/statistics scripts. Get-Mailbox runs with
        /// -ResultSize Unlimited, so no default cap applies for each server.
        /// </summary>
        public const string GetExchangeServerMailboxesUnlimited = @"#GetExchangeServerMailboxesUnlimited
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        
                $Servers = Get-ExchangeServer
                $Splitter.Title= 'Servers'
                $Splitter
                $Servers

                $Splitter.Title= 'Mailboxes'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-Mailbox -Server $Server -ResultSize Unlimited 
                }
                $Server = $Null
            
                $splitter.Title= 'MailboxStatistics'
                $Splitter
                foreach($Server in $Servers)
                {
	                Get-MailboxStatistics -Server $Server | Where  { $_.DisconnectReason -eq $null -or $_.DisconnectReason -ne 'Disabled'}
                }
                $Server = $Null
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Frame around a body that writes the 'MailboxDatabases' marker and then every
        /// Get-MailboxDatabase result, read under the impersonated identity, with no -ResultSize.
        /// If the cmdlet throws, the marker is already in the output and the returned message
        /// follows it. If the cmdlet only writes non-terminating errors, preference 0 hides them,
        /// and the marker may be followed by fewer databases or none.
        /// </summary>
        public const string GetMailboxDatabases = @"#GetMailboxDatabases
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'MailboxDatabases'
                $Splitter
                Get-MailboxDatabase
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Writes the 'CasMailboxes' marker, then Get-CASMailbox with -ResultSize Unlimited, so
        /// entries come back without the default count cap. -IgnoreDefaultScope makes the cmdlet
        /// search beyond the session's default recipient scope. The first line, '#GetCasMailboxes',
        /// is only a PowerShell comment. It is the same in GetCasMailboxesLimited, so it does not
        /// tell the two scripts apart in logged script text.
        /// </summary>
        public const string GetCasMailboxesUnlimited = @"#GetCasMailboxes
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'CasMailboxes'
                $Splitter
                Get-CASMailbox -ResultSize Unlimited -IgnoreDefaultScope
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Same as GetCasMailboxesUnlimited without -ResultSize, so Get-CASMailbox returns at most
        /// its default number of entries; -IgnoreDefaultScope is still passed. Both variants write
        /// the identical 'CasMailboxes' marker, so the output alone does not show which limit
        /// applied, only how many entries follow.
        /// </summary>
        public const string GetCasMailboxesLimited = @"#GetCasMailboxes
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'CasMailboxes'
                $Splitter
                Get-CASMailbox -IgnoreDefaultScope
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Writes the 'Groups' marker and every Get-Group result, uncapped through -ResultSize
        /// Unlimited. Unlike the user and CAS mailbox scripts, it passes no -IgnoreDefaultScope, so
        /// the session's default recipient scope applies. On a terminating error the marker is
        /// followed by the returned message string instead of group objects, so a reader of the
        /// 'Groups' section may meet a single string.
        /// </summary>
        public const string GetGroupsUnlimited = @"#GetGroupsUnlimited
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'Groups'
                $Splitter
                Get-Group -ResultSize Unlimited 
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Identical to GetGroupsUnlimited except that Get-Group gets no -ResultSize, so the
        /// cmdlet's default cap bounds how many groups follow the 'Groups' marker. The marker,
        /// error handling and output shape are the same, and the leading comment reads
        /// '#GetGroups'.
        /// </summary>
        public const string GetGroupsLimited = @"#GetGroups
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'Groups'
                $Splitter
                Get-Group
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Writes the 'Users' marker and every Get-User result, with -ResultSize Unlimited and
        /// -IgnoreDefaultScope. Users outside the session's default scope are therefore included
        /// and no count cap applies. Non-terminating errors from Get-User are hidden by preference
        /// 0 and do not end the script; only a terminating error reaches Catch and replaces the
        /// rest of the section with its message.
        /// </summary>
        public const string GetUsersUnlimited = @"#GetUsers
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'Users'
                $Splitter
                Get-User -ResultSize Unlimited -IgnoreDefaultScope
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Same body as GetUsersUnlimited without -ResultSize, still passing -IgnoreDefaultScope.
        /// When more users exist than the cmdlet's default cap, only that many follow the 'Users'
        /// marker. The leading '#GetUsers' comment is the same in both variants.
        /// </summary>
        public const string GetUsersLimited = @"#GetUsers
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'Users'
                $Splitter
                Get-User -IgnoreDefaultScope
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Writes two sections. It stores Get-ExchangeServerAccessLicense in $Licenses, so the same
        /// list is both written under 'Licenses' and walked afterwards. Under 'LicenseUsers' it
        /// calls Get-ExchangeServerAccessLicenseUser once per license, by its LicenseName. The
        /// users of all licenses follow that one marker with nothing between them per license. With
        /// two licenses of five and three users, eight objects follow. With no licenses, the
        /// 'LicenseUsers' marker is written with nothing after it.
        /// </summary>
        public const string GetLicensesLicenseUsers = @"#GetLicensesLicenseUsers
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'Licenses'
                $Splitter
                $Licenses = Get-ExchangeServerAccessLicense
                $Licenses

                $Splitter.Title= 'LicenseUsers'
                $Splitter
                ForEach ($License in $Licenses)
                {
	                Get-ExchangeServerAccessLicenseUser -LicenseName $License.LicenseName
                }
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Fragment that begins with a pipe and is meant to follow a Get-MobileDevice call.
        /// Select-Object turns each device into a new object with a note property for each listed
        /// name, null where the device has no such property. That gives
        /// GetMobileDevices000Statistics existing slots such as FirstSyncTime and LastSuccessSync
        /// to assign. The trailing newlines end the pipeline, so the next fragment starts a new
        /// statement. The full mobile scripts carry this same list inline after Get-MobileDevice.
        /// </summary>
        public const string GetMobileDevices000SelectProperties = @" | select -Property Identity, DeviceFriendlyName, Name, 
        DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
        DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
        FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
        LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
        IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
        DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        
        ";
        /// <summary>
        /// Expects $ActiveSyncDevices to hold the selected device objects and $Splitter to exist
        /// already. For each device it copies FriendlyName into DeviceFriendlyName and casts Guid
        /// to a string for -Identity. It then asks Get-MobileDeviceStatistics for that device. When
        /// statistics come back, sixteen fields are overwritten from them, DeviceFriendlyName last.
        /// When none come back, the device keeps its selected values. Every device is added once
        /// either way, so three devices give three entries. The 'MobileDevices' marker is written
        /// only after the loop, so it directly precedes the collected list.
        /// </summary>
        public const string GetMobileDevices000Statistics = @"

            $ListActiveSyncDeviceData = New-Object System.Collections.Generic.List[System.Management.Automation.PSObject]
            ForEach ($ActiveSyncDevice in $ActiveSyncDevices) 
            {
	            $ActiveSyncDeviceData = $ActiveSyncDevice
	            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceData.FriendlyName
                [string]$ActiveSyncDeviceDataGuid = $ActiveSyncDeviceData.Guid

	            $ActiveSyncDeviceStatistics = Get-MobileDeviceStatistics -Identity $ActiveSyncDeviceDataGuid -WarningAction:silentlycontinue
	            if ($ActiveSyncDeviceStatistics){
		            $ActiveSyncDeviceData.FirstSyncTime = $ActiveSyncDeviceStatistics.FirstSyncTime
		            $ActiveSyncDeviceData.LastPingHeartbeat = $ActiveSyncDeviceStatistics.LastPingHeartbeat
		            $ActiveSyncDeviceData.LastSyncAttemptTime = $ActiveSyncDeviceStatistics.LastSyncAttemptTime
		            $ActiveSyncDeviceData.LastSuccessSync = $ActiveSyncDeviceStatistics.LastSuccessSync
		            $ActiveSyncDeviceData.LastPolicyUpdateTime = $ActiveSyncDeviceStatistics.LastPolicyUpdateTime
		            $ActiveSyncDeviceData.DevicePolicyApplied = $ActiveSyncDeviceStatistics.DevicePolicyApplied
		            $ActiveSyncDeviceData.DevicePolicyApplicationStatus = $ActiveSyncDeviceStatistics.DevicePolicyApplicationStatus
		            $ActiveSyncDeviceData.Status = $ActiveSyncDeviceStatistics.Status
		            $ActiveSyncDeviceData.StatusNote = $ActiveSyncDeviceStatistics.StatusNote
		            $ActiveSyncDeviceData.IsRemoteWipeSupported = $ActiveSyncDeviceStatistics.IsRemoteWipeSupported
		            $ActiveSyncDeviceData.DeviceWipeSentTime = $ActiveSyncDeviceStatistics.DeviceWipeSentTime
		            $ActiveSyncDeviceData.DeviceWipeRequestTime = $ActiveSyncDeviceStatistics.DeviceWipeRequestTime
		            $ActiveSyncDeviceData.DeviceWipeAckTime = $ActiveSyncDeviceStatistics.DeviceWipeAckTime
		            $ActiveSyncDeviceData.NumberOfFoldersSynced = $ActiveSyncDeviceStatistics.NumberOfFoldersSynced
		            $ActiveSyncDeviceData.LastDeviceWipeRequestor = $ActiveSyncDeviceStatistics.LastDeviceWipeRequestor
		            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceStatistics.DeviceFriendlyName
	            }
	            $ListActiveSyncDeviceData.Add($ActiveSyncDeviceData)
            }
            $Splitter.Title= 'MobileDevices'
            $Splitter
            $ListActiveSyncDeviceData
            
            ";
        /// <summary>
        /// Joins the frame, Get-MobileDevice -ResultSize Unlimited, the selected-property list and
        /// the statistics loop. All devices are fetched first, then one Get-MobileDeviceStatistics
        /// call is made per device, so a thousand devices mean a thousand extra calls before
        /// anything is written. Nothing reaches the output until the loop ends; then the
        /// 'MobileDevices' marker and the whole list appear together.
        /// -WarningAction:silentlycontinue on the statistics call hides its warnings regardless of
        /// $WarningPreference.
        /// </summary>
        public const string GetMobileDevicesUnlimitedWithStatistics = @"#GetMobileDevicesUnlimitedWithStatistics
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $ActiveSyncDevices = Get-MobileDevice -ResultSize Unlimited  | select -Property Identity, DeviceFriendlyName, Name, 
        DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
        DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
        FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
        LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
        IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
        DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        
        

            $ListActiveSyncDeviceData = New-Object System.Collections.Generic.List[System.Management.Automation.PSObject]
            ForEach ($ActiveSyncDevice in $ActiveSyncDevices) 
            {
	            $ActiveSyncDeviceData = $ActiveSyncDevice
	            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceData.FriendlyName
                [string]$ActiveSyncDeviceDataGuid = $ActiveSyncDeviceData.Guid

	            $ActiveSyncDeviceStatistics = Get-MobileDeviceStatistics -Identity $ActiveSyncDeviceDataGuid -WarningAction:silentlycontinue
	            if ($ActiveSyncDeviceStatistics){
		            $ActiveSyncDeviceData.FirstSyncTime = $ActiveSyncDeviceStatistics.FirstSyncTime
		            $ActiveSyncDeviceData.LastPingHeartbeat = $ActiveSyncDeviceStatistics.LastPingHeartbeat
		            $ActiveSyncDeviceData.LastSyncAttemptTime = $ActiveSyncDeviceStatistics.LastSyncAttemptTime
		            $ActiveSyncDeviceData.LastSuccessSync = $ActiveSyncDeviceStatistics.LastSuccessSync
		            $ActiveSyncDeviceData.LastPolicyUpdateTime = $ActiveSyncDeviceStatistics.LastPolicyUpdateTime
		            $ActiveSyncDeviceData.DevicePolicyApplied = $ActiveSyncDeviceStatistics.DevicePolicyApplied
		            $ActiveSyncDeviceData.DevicePolicyApplicationStatus = $ActiveSyncDeviceStatistics.DevicePolicyApplicationStatus
		            $ActiveSyncDeviceData.Status = $ActiveSyncDeviceStatistics.Status
		            $ActiveSyncDeviceData.StatusNote = $ActiveSyncDeviceStatistics.StatusNote
		            $ActiveSyncDeviceData.IsRemoteWipeSupported = $ActiveSyncDeviceStatistics.IsRemoteWipeSupported
		            $ActiveSyncDeviceData.DeviceWipeSentTime = $ActiveSyncDeviceStatistics.DeviceWipeSentTime
		            $ActiveSyncDeviceData.DeviceWipeRequestTime = $ActiveSyncDeviceStatistics.DeviceWipeRequestTime
		            $ActiveSyncDeviceData.DeviceWipeAckTime = $ActiveSyncDeviceStatistics.DeviceWipeAckTime
		            $ActiveSyncDeviceData.NumberOfFoldersSynced = $ActiveSyncDeviceStatistics.NumberOfFoldersSynced
		            $ActiveSyncDeviceData.LastDeviceWipeRequestor = $ActiveSyncDeviceStatistics.LastDeviceWipeRequestor
		            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceStatistics.DeviceFriendlyName
	            }
	            $ListActiveSyncDeviceData.Add($ActiveSyncDeviceData)
            }
            $Splitter.Title= 'MobileDevices'
            $Splitter
            $ListActiveSyncDeviceData
            
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Same as GetMobileDevicesUnlimitedWithStatistics except that Get-MobileDevice runs
        /// without -ResultSize. The cmdlet's default cap therefore limits how many devices are
        /// selected, and with them how many statistics calls follow. The output is the same single
        /// 'MobileDevices' marker followed by the collected list.
        /// </summary>
        public const string GetMobileDevicesLimitedWithStatistics = @"#GetMobileDevicesWithStatistics
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $ActiveSyncDevices = Get-MobileDevice  | select -Property Identity, DeviceFriendlyName, Name, 
        DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
        DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
        FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
        LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
        IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
        DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        
        

            $ListActiveSyncDeviceData = New-Object System.Collections.Generic.List[System.Management.Automation.PSObject]
            ForEach ($ActiveSyncDevice in $ActiveSyncDevices) 
            {
	            $ActiveSyncDeviceData = $ActiveSyncDevice
	            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceData.FriendlyName
                [string]$ActiveSyncDeviceDataGuid = $ActiveSyncDeviceData.Guid

	            $ActiveSyncDeviceStatistics = Get-MobileDeviceStatistics -Identity $ActiveSyncDeviceDataGuid -WarningAction:silentlycontinue
	            if ($ActiveSyncDeviceStatistics){
		            $ActiveSyncDeviceData.FirstSyncTime = $ActiveSyncDeviceStatistics.FirstSyncTime
		            $ActiveSyncDeviceData.LastPingHeartbeat = $ActiveSyncDeviceStatistics.LastPingHeartbeat
		            $ActiveSyncDeviceData.LastSyncAttemptTime = $ActiveSyncDeviceStatistics.LastSyncAttemptTime
		            $ActiveSyncDeviceData.LastSuccessSync = $ActiveSyncDeviceStatistics.LastSuccessSync
		            $ActiveSyncDeviceData.LastPolicyUpdateTime = $ActiveSyncDeviceStatistics.LastPolicyUpdateTime
		            $ActiveSyncDeviceData.DevicePolicyApplied = $ActiveSyncDeviceStatistics.DevicePolicyApplied
		            $ActiveSyncDeviceData.DevicePolicyApplicationStatus = $ActiveSyncDeviceStatistics.DevicePolicyApplicationStatus
		            $ActiveSyncDeviceData.Status = $ActiveSyncDeviceStatistics.Status
		            $ActiveSyncDeviceData.StatusNote = $ActiveSyncDeviceStatistics.StatusNote
		            $ActiveSyncDeviceData.IsRemoteWipeSupported = $ActiveSyncDeviceStatistics.IsRemoteWipeSupported
		            $ActiveSyncDeviceData.DeviceWipeSentTime = $ActiveSyncDeviceStatistics.DeviceWipeSentTime
		            $ActiveSyncDeviceData.DeviceWipeRequestTime = $ActiveSyncDeviceStatistics.DeviceWipeRequestTime
		            $ActiveSyncDeviceData.DeviceWipeAckTime = $ActiveSyncDeviceStatistics.DeviceWipeAckTime
		            $ActiveSyncDeviceData.NumberOfFoldersSynced = $ActiveSyncDeviceStatistics.NumberOfFoldersSynced
		            $ActiveSyncDeviceData.LastDeviceWipeRequestor = $ActiveSyncDeviceStatistics.LastDeviceWipeRequestor
		            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceStatistics.DeviceFriendlyName
	            }
	            $ListActiveSyncDeviceData.Add($ActiveSyncDeviceData)
            }
            $Splitter.Title= 'MobileDevices'
            $Splitter
            $ListActiveSyncDeviceData
            
            
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Writes the 'MobileDevices' marker first, then streams Get-MobileDevice -ResultSize
        /// Unlimited through the property selection, with no statistics lookup. The statistics
        /// names in the list, such as LastSuccessSync, are still present on each object. They hold
        /// whatever Get-MobileDevice supplies, or null, so a reader can handle these objects like
        /// those of the statistics variants. Devices are written as they arrive rather than
        /// collected first.
        /// </summary>
        public const string GetMobileDevicesUnlimited = @"#GetMobileDevices
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'MobileDevices'
                $Splitter
                Get-MobileDevice  -ResultSize Unlimited  | select -Property Identity, DeviceFriendlyName, Name, 
        DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
        DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
        FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
        LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
        IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
        DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        
        
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Same as GetMobileDevicesUnlimited with no -ResultSize, so the default cap bounds the
        /// device count. The marker, the selected property set and the streaming order are
        /// unchanged.
        /// </summary>
        public const string GetMobileDevicesLimited = @"#GetMobileDevices
        $OldErrorActionPreference = $ErrorActionPreference
        $OldWarningPreference = $WarningPreference
        $ErrorActionPreference = 0
        $WarningPreference = 0
        $Snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
        If ($Snapin) 
        {
            Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
            If ($?) #succesful?
            {
                $Splitter = [PSCustomObject]@{ 
                Name = 'Splitter'
                Title = ''
                }

                Try
                {
                    # Echo 'started simulating error to gain access after impersonation...'
                    Try { $null = Get-ExchangeServer } Catch { }

	                $Impersonation = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

        $Splitter.Title= 'MobileDevices'
                $Splitter
                Get-MobileDevice  | select -Property Identity, DeviceFriendlyName, Name, 
        DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
        DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
        FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
        LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
        IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
        DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        
        
                }
                Catch
                {
                   Return $_.Exception.Message
                }
                Finally
                {
                    If ($Impersonation -ne $Null) { $Impersonation.Dispose() }
                }
            }
            Else
            {
                Return 'Failed loading the Exchange.Management snapin: ' + $Error[0]
            }
        }
        $ErrorActionPreference = $OldErrorActionPreference
        $WarningPreference = $OldWarningPreference
        ";
        /// <summary>
        /// Gathers everything in one run, with its own shape. It leaves the preferences untouched,
        /// returns $true when the snap-in is unregistered, and returns a message when the snap-in
        /// fails to load. The first Get-ExchangeServer output is not discarded, so it precedes the
        /// first marker. Impersonated, it reads servers, users, groups, mailboxes and CAS mailboxes
        /// uncapped. It also reads statistics minus 'Disabled' entries, per-license users,
        /// databases, and mobile devices with statistics merged. Only after Finally disposes $ic
        /// does it write ten marked sections in fixed order, ending with $true. A terminating error
        /// returns a message before any marker.
        /// </summary>
        public const string GetExchangeData =
            @"#GetExchangeData
$snapin=(Get-PSSnapin -Registered | where { $_.Name -eq 'Microsoft.Exchange.Management.PowerShell.SnapIn' })
# No snapin? Then this script succeeds with no instances.
if ($snapin -eq $null) { return $true }

# Try loading the snapin.
Add-PSSnapin Microsoft.Exchange.Management.PowerShell.SnapIn
if (-not $?) { return 'Failed loading the Exchange.Management snapin: ' + $error[0] }

$splitter = [PSCustomObject]@{ 
Name = 'Splitter'
Title=''
}

try
{
    try
    {
        # echo 'started simulating error to gain access after impersonation...'
        Get-ExchangeServer
        # echo 'ended simulating error to gain access after impersonation...'
    }
    catch
    {
    }

	$ic = [Ralvorix.PowerShell.Util]::ImpersonateUser($credentials)

	$servers = Get-ExchangeServer
	$users = Get-User -ResultSize 'Unlimited'
	$groups = Get-Group -ResultSize 'Unlimited'
	$mailboxes = Get-Mailbox -ResultSize 'Unlimited'
	
    $disconnectedStates = 'Disabled' # in case of disabling/deleting a mailbox (will remain in 30day retention recycle bin mode)
    #,'SoftDeleted' -- in case of mailbox moved to other mailbox database
	$mailboxstatistics	= New-Object System.Collections.Generic.List[PSObject]
	foreach ($server in $servers)
	{
		$tempstatistics = Get-MailboxStatistics -Server $server.Name | Where  { $_.DisconnectReason -eq $null -or $_.DisconnectReason -notin $disconnectedStates}
		foreach ($tempstatistic in $tempstatistics )
		{
			$mailboxstatistics.Add($tempstatistic)
		}
	}

	$licenses = Get-ExchangeServerAccessLicense
	$licenseusers = New-Object System.Collections.Generic.List[PSObject]
	foreach ($license in $licenses)
	{
		$templicenseusers = Get-ExchangeServerAccessLicenseUser -LicenseName $license.LicenseName
		foreach ($templicenseuser in $templicenseusers)
		{
			$licenseusers.Add($templicenseuser)
		}
	}
		
	$databases = Get-MailboxDatabase
	$casmailboxes = Get-CASMailbox -ResultSize 'Unlimited'

    $activeSyncDevices = Get-Mobiledevice -ResultSize 'Unlimited' -WarningAction:silentlycontinue 
    $listActiveSyncDeviceData = New-Object System.Collections.Generic.List[System.Management.Automation.PSObject]
    foreach ($activeSyncDevice in $activeSyncDevices) {
                
	    $activeSyncDeviceData = $activeSyncDevice | select -Property Identity, DeviceFriendlyName, Name, 
		    DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
		    DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
		    FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
		    LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
		    IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
		    DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        $activeSyncDeviceData.DeviceFriendlyName = $activeSyncDeviceData.FriendlyName

	    $activeSyncDeviceStatistics = $activeSyncDevice | Get-MobiledeviceStatistics -WarningAction:silentlycontinue
	    if ($activeSyncDeviceStatistics){
		    $activeSyncDeviceData.FirstSyncTime = $activeSyncDeviceStatistics.FirstSyncTime
		    $activeSyncDeviceData.LastPingHeartbeat = $activeSyncDeviceStatistics.LastPingHeartbeat
		    $activeSyncDeviceData.LastSyncAttemptTime = $activeSyncDeviceStatistics.LastSyncAttemptTime
		    $activeSyncDeviceData.LastSuccessSync = $activeSyncDeviceStatistics.LastSuccessSync
		    $activeSyncDeviceData.LastPolicyUpdateTime = $activeSyncDeviceStatistics.LastPolicyUpdateTime
		    $activeSyncDeviceData.DevicePolicyApplied = $activeSyncDeviceStatistics.DevicePolicyApplied
		    $activeSyncDeviceData.DevicePolicyApplicationStatus = $activeSyncDeviceStatistics.DevicePolicyApplicationStatus
		    $activeSyncDeviceData.Status = $activeSyncDeviceStatistics.Status
		    $activeSyncDeviceData.StatusNote = $activeSyncDeviceStatistics.StatusNote
		    $activeSyncDeviceData.IsRemoteWipeSupported = $activeSyncDeviceStatistics.IsRemoteWipeSupported
		    $activeSyncDeviceData.DeviceWipeSentTime = $activeSyncDeviceStatistics.DeviceWipeSentTime
		    $activeSyncDeviceData.DeviceWipeRequestTime = $activeSyncDeviceStatistics.DeviceWipeRequestTime
		    $activeSyncDeviceData.DeviceWipeAckTime = $activeSyncDeviceStatistics.DeviceWipeAckTime
		    $activeSyncDeviceData.NumberOfFoldersSynced = $activeSyncDeviceStatistics.NumberOfFoldersSynced
		    $activeSyncDeviceData.LastDeviceWipeRequestor = $activeSyncDeviceStatistics.LastDeviceWipeRequestor
            $activeSyncDeviceData.DeviceFriendlyName = $activeSyncDeviceStatistics.DeviceFriendlyName
	    }
	    $listActiveSyncDeviceData.Add($activeSyncDeviceData)
    }

	$mobiledevices = $listActiveSyncDeviceData
}
catch
{
    return $_.Exception.Message
}
finally
{
    if ($ic -ne $null) { $ic.Dispose() }
}
$splitter.Title= 'Servers'
$splitter
$servers
$splitter.Title= 'Users'
$splitter
$users
$splitter.Title= 'Groups'
$splitter
$groups
$splitter.Title= 'Mailboxes'
$splitter
$mailboxes
$splitter.Title= 'MailboxStatistics'
$splitter
$mailboxstatistics
$splitter.Title= 'Licenses'
$splitter
$licenses
$splitter.Title= 'LicenseUsers'
$splitter 
$licenseusers
$splitter.Title= 'MailboxDatabases'
$splitter
$databases
$splitter.Title= 'CasMailboxes'
$splitter
$casmailboxes
$splitter.Title= 'MobileDevices'
$splitter
$mobiledevices
$true
";
    }
}

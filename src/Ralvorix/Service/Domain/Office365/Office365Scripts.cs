/*
 * Holds PowerShell script text as strings for querying an Office 365 tenant through the AzureAD,
 * MSOnline and Exchange Online cmdlets, plus checks of the PowerShell version and of a pending
 * reboot on the scanning machine. Nothing here runs the scripts; a caller sends the text to a
 * PowerShell session. The pieces share that session's variables. Connection reads $DestinationUser
 * and $DestinationPassword and creates $exchangeSession, which Disconnect later removes, and the
 * Exchange queries only resolve after Connection has imported that session. Several strings are
 * built by concatenation, so each fragment carries its own spacing.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Office365
{
    /// <summary>
    /// Hidden from COM. Being static with only strings, it keeps no state of its own.
    /// </summary>
    [ComVisibleAttribute(false)]
    public static class Office365Scripts
    {
        #region common

        /// <summary>
        /// The leading and trailing spaces let this sit between a cmdlet name and further text, as
        /// in GetMobileDevicesUnlimited, without tokens running together.
        /// </summary>
        public const string ResultSizeUnlimited = " -ResultSize Unlimited ";

        /// <summary>
        /// Raises an error when the session's major version is below 5: 4.0 fails and 5.1 passes.
        /// Write-Error is non-terminating by default, so the rest of the run continues unless the
        /// caller treats errors as fatal.
        /// </summary>
        public static readonly String PowershellCheck =
            @"If ($PSVersionTable.PSVersion.Major -lt 5)
                                                    { Write-Error 'PowerShell Version 5.0 or later is required but not installed.' }";

        #region Microsoft.PowerShell.Management

        /// <summary>
        /// Calls the function that RebootCheckFunction defines, so that text must already have run
        /// in the same session. With no arguments it checks the local computer.
        /// </summary>
        public static readonly String RebootCheckCall = "Get-PendingReboot";

        /// <summary>
        /// Defines Get-PendingReboot, which for each computer reads the registry through WMI
        /// StdRegProv. A reboot counts as pending when a CBS RebootPending subkey exists (queried
        /// only on builds 6001 and up), when a Windows Update RebootRequired subkey exists, when a
        /// Netlogon JoinDomain or AvoidSpnSet subkey exists, when the active and configured
        /// computer names differ, or when the CCM client reports a reboot. A failed CCM query
        /// leaves $SCCM null, which counts as not pending. A pending result goes out through
        /// Write-Error. A failure is caught per computer and warned, and it is appended to ErrorLog
        /// when one is given.
        /// </summary>
        public static readonly string RebootCheckFunction =
            @"Function Get-PendingReboot
{
[CmdletBinding()]
param(
	[Parameter(Position=0,ValueFromPipeline=$true,ValueFromPipelineByPropertyName=$true)]
	[Alias(""CN"",""Computer"")]
	[String[]]$ComputerName=""$env:COMPUTERNAME"",
	[String]$ErrorLog
	)

Begin {  }## End Begin Script Block
Process {
  Foreach ($Computer in $ComputerName) {
	Try {
	    ## Setting pending values to false to cut down on the number of else statements
	    $CompPendRen,$PendFileRename,$Pending,$SCCM = $false,$false,$false,$false
                        
	    ## Setting CBSRebootPend to null since not all versions of Windows has this value
	    $CBSRebootPend = $null
						
	    ## Querying WMI for build version
	    $WMI_OS = Get-WmiObject -Class Win32_OperatingSystem -Property BuildNumber, CSName -ComputerName $Computer -ErrorAction Stop

	    ## Making registry connection to the local/remote computer
	    $HKLM = [UInt32] ""0x80000002""
	    $WMI_Reg = [WMIClass] ""\\$Computer\root\default:StdRegProv""
						
	    ## If Vista/2008 & Above query the CBS Reg Key
	    If ([Int32]$WMI_OS.BuildNumber -ge 6001) {
		    $RegSubKeysCBS = $WMI_Reg.EnumKey($HKLM,""SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\"")
		    $CBSRebootPend = $RegSubKeysCBS.sNames -contains ""RebootPending""	
	    }
							
	    ## Query WUAU from the registry
	    $RegWUAURebootReq = $WMI_Reg.EnumKey($HKLM,""SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\"")
	    $WUAURebootReq = $RegWUAURebootReq.sNames -contains ""RebootRequired""
						
	    ## Query PendingFileRenameOperations from the registry -- LS: Incorrect, always showing pending filerename operations
	    #$RegSubKeySM = $WMI_Reg.GetMultiStringValue($HKLM,""SYSTEM\CurrentControlSet\Control\Session Manager\"",""PendingFileRenameOperations"")
	    #$RegValuePFRO = $RegSubKeySM.sValue

	    ## Query JoinDomain key from the registry - These keys are present if pending a reboot from a domain join operation
	    $Netlogon = $WMI_Reg.EnumKey($HKLM,""SYSTEM\CurrentControlSet\Services\Netlogon"").sNames
	    $PendDomJoin = ($Netlogon -contains 'JoinDomain') -or ($Netlogon -contains 'AvoidSpnSet')

	    ## Query ComputerName and ActiveComputerName from the registry
	    $ActCompNm = $WMI_Reg.GetStringValue($HKLM,""SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName\"",""ComputerName"")            
	    $CompNm = $WMI_Reg.GetStringValue($HKLM,""SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName\"",""ComputerName"")

	    If (($ActCompNm -ne $CompNm) -or $PendDomJoin) {
	        $CompPendRen = $true
	    }
						
	    ## If PendingFileRenameOperations has a value set $RegValuePFRO variable to $true
	    #If ($RegValuePFRO) {
		#    $PendFileRename = $true
	    #}

	    ## Determine SCCM 2012 Client Reboot Pending Status
	    ## To avoid nested 'if' statements and unneeded WMI calls to determine if the CCM_ClientUtilities class exist, setting EA = 0
	    $CCMClientSDK = $null
	    $CCMSplat = @{
	        NameSpace='ROOT\ccm\ClientSDK'
	        Class='CCM_ClientUtilities'
	        Name='DetermineIfRebootPending'
	        ComputerName=$Computer
	        ErrorAction='Stop'
	    }
	    ## Try CCMClientSDK
	    Try {
	        $CCMClientSDK = Invoke-WmiMethod @CCMSplat
	    } Catch [System.UnauthorizedAccessException] {
	        $CcmStatus = Get-Service -Name CcmExec -ComputerName $Computer -ErrorAction SilentlyContinue
	        If ($CcmStatus.Status -ne 'Running') {
	            Write-Warning ""$Computer`: Error - CcmExec service is not running.""
	            $CCMClientSDK = $null
	        }
	    } Catch {
	        $CCMClientSDK = $null
	    }

	    If ($CCMClientSDK) {
	        If ($CCMClientSDK.ReturnValue -ne 0) {
		        Write-Warning ""Error: DetermineIfRebootPending returned error code $($CCMClientSDK.ReturnValue)""          
		    }
		    If ($CCMClientSDK.IsHardRebootPending -or $CCMClientSDK.RebootPending) {
		        $SCCM = $true
		    }
	    }
            
	    Else {
	        $SCCM = $null
	    }

		$RebootPending =($CompPendRen -or $CBSRebootPend -or $WUAURebootReq -or $SCCM)
		
		If($RebootPending)
		{Write-Error 'Scanning server has a pending reboot. Please reboot it when possible.'}
		
	} Catch {
	    Write-Warning ""$Computer`: $_""
	    ## If $ErrorLog, log the file to a user specified location/path
	    If ($ErrorLog) {
	        Out-File -InputObject ""$Computer`,$_"" -FilePath $ErrorLog -Append
	    }				
	}			
  }## End Foreach ($Computer in $ComputerName)			
}## End Process

End {  }## End End

}## End Function Get-PendingReboot";

        #endregion

        #region PowershellAzureClient

        public static readonly string Prerequisites =
            @"$nuget = get-PackageProvider -Name NuGet -force
                                                 if($nuget.length -lt 1 -Or [convert]::ToInt32(($nuget.Version.ToString().replace('.', '')), 10) -lt 285201) {
                                                    Install-PackageProvider -Name NuGet -MinimumVersion 2.8.5.201 -force
                                                 }
                                                 Install-Module MSOnline
                                                 Install-Module -Name AzureAD";

        /// <summary>
        /// Installs AzureAD, MSOnline and then the NuGet provider only when each one is missing or,
        /// for NuGet, older than 2.8.5.201. -Confirm:$False and -Force suppress prompts. If any
        /// install throws, its message is written and exit ends the script, so the later checks are
        /// not reached.
        /// </summary>
        public static readonly string Initiate =
            @"if (-not (Get-Module -ListAvailable -Name AzureAD)) {
                                                try { Install-Module -Name AzureAD -AllowClobber -Confirm:$False -Force  }
                                                catch [Exception] { $_.message 
                                                    exit } };
                                            if (-not (Get-Module -ListAvailable MSOnline)) {
                                                try { Install-Module MSOnline -AllowClobber -Confirm:$False -Force  }
                                                catch [Exception] { $_.message 
                                                    exit } };
                                            if ((Get-PackageProvider -Name NuGet).version -lt 2.8.5.201 ) {
                                                try { Install-PackageProvider -Name NuGet -MinimumVersion 2.8.5.201 -Confirm:$False -Force }
                                                catch [Exception]{ $_.message 
                                                    exit }};";

        /// <summary>
        /// Expects $DestinationUser and $DestinationPassword to be set beforehand. One PSCredential
        /// serves Azure AD, MSOnline and a remote Exchange Online session. Import-PSSession brings
        /// Exchange cmdlets such as Get-Mailbox, Get-User and Get-MobileDevice into the local
        /// session, with -AllowClobber letting them replace same-named commands, so the Exchange
        /// scripts depend on this having run.
        /// </summary>
        public static readonly string Connection =
            @"$CredentialPassword = ConvertTo-SecureString $DestinationPassword -AsPlainText -Force;
                                $Credential = New-Object System.Management.Automation.PSCredential($DestinationUser, $CredentialPassword);
                                Connect-AzureAD -Credential $credential;
                                Connect-MsolService -Credential $credential;
                                $exchangeSession = New-PSSession -ConfigurationName Microsoft.Exchange -ConnectionUri 'https://outlook.office365.com/powershell-liveid/'  -Authentication 'Basic' -AllowRedirection -Credential $Credential
                                Import-PSSession $exchangeSession -AllowClobber";

        /// <summary>
        /// Acts only when $exchangeSession is set, so it can run even if Connection stopped early.
        /// The Azure AD and MSOnline connections are not touched.
        /// </summary>
        public static readonly string Disconnect =
            @"if ($exchangeSession) { Remove-PSSession $exchangeSession }";

        #endregion

        #region AzureAd

        /// <summary>
        /// Needs the Connect-AzureAD call made by Connection.
        /// </summary>
        public static readonly string Organization = "Get-AzureADTenantDetail";

        /// <summary>
        /// -All:$true requests every user rather than only the cmdlet's default page.
        /// </summary>
        public static readonly string Users = "get-azureaduser -All:$true";

        /// <summary>
        /// An Exchange cmdlet, available only through the session Connection imports. No
        /// -ResultSize is passed, so the cmdlet's default limit applies.
        /// </summary>
        public static readonly string ExtraUserData = "Get-User";

        /// <summary>
        /// Runs over the Azure AD connection.
        /// </summary>
        public static readonly string Domains = "Get-AzureAdDomain";

        /// <summary>
        /// Takes directory roles whose display name matches 'Company Administrator' (a
        /// case-insensitive regex) and lists that role's members. For each member it emits Name,
        /// ObjectId and IsLicensed, which is True when any assigned license SkuID exists; a member
        /// with no licenses yields False. The collected list is the script's output.
        /// </summary>
        public static readonly string Administrators =
            @"$role = Get-AzureADDirectoryRole | Where-Object { $_.DisplayName -match ""Company Administrator"" }
                                            $Admins = Get-AzureADDirectoryRoleMember -ObjectId $role.ObjectId
                                            $GlobalAdminTable = New-Object 'System.Collections.Generic.List[System.Object]'
                                            Foreach ($Admin in $Admins)
                                            {
	                                            $obj = [PSCustomObject]@{
		                                            'Name' = $Admin.DisplayName
		                                            'IsLicensed' = if(($admin.assignedlicenses.SkuID) -ne $Null) {$True} else {$False}
		                                            'ObjectId' = $admin.ObjectId
	                                            }
	
	                                            $GlobalAdminTable.add($obj)
                                            }
                                            $GlobalAdminTable";

        /// <summary>
        /// Emits one object per group, sorted by display name. For ProxyAddresses, entries starting
        /// with uppercase 'SMTP' are dropped (-cnotmatch is case-sensitive), each remaining entry
        /// keeps the text after its last colon, values equal to Mail are skipped, and the rest are
        /// joined with ', ', or the result is an empty string; 'smtp:alias' becomes 'alias'.
        /// Members holds the member ObjectIDs in display-name order, joined with ', '. MailEnabled
        /// and SecurityEnabled turn null into False.
        /// </summary>
        public static readonly string Groups =
            @"$Groups = Get-AzureAdGroup -All $True | Sort-Object DisplayName
                                            $Table = New-Object 'System.Collections.Generic.List[System.Object]'
                                            Foreach ($Group in $Groups)
                                            {
                                                $GroupArray = New-Object 'System.Collections.Generic.List[System.Object]'
	                                            $GroupAddresses = ($Group.ProxyAddresses | Where-Object { $_ -cnotmatch '^SMTP' })
	                                            foreach ($GroupAddress in $GroupAddresses)
	                                            {
		                                            $GroupEmailSplit = $GroupAddress -split "":"" | Select-Object -Last 1
                                                    if($GroupEmailSplit -ne $Group.Mail)
                                                    {
                                                        $GroupArray.add($GroupEmailSplit)
                                                    }
                                                }
                                                $GroupMailsF = if($GroupArray.length -eq 0) {""""} else {$GroupArray -join "", ""}

	                                            $Users = (Get-AzureADGroupMember -ObjectId $Group.ObjectID | Sort-Object DisplayName | Select-Object -ExpandProperty ObjectID) -join "", ""
	                                            $obj = [PSCustomObject]@{
		                                            'DisplayName' = $Group.DisplayName
		                                            'Type' = $Type
		                                            'Description' = $Group.Description
		                                            'Mail' = $Group.Mail
                                                    'MailEnabled' = if($Group.MailEnabled -eq $True) {$True} else {$False}
                                                    'SecurityEnabled' = if($Group.SecurityEnabled -eq $True) {$True} else {$False}
                                                    'MailNickname' = $Group.MailNickname
                                                    'ProxyAddresses' = $GroupMailsF
                                                    'Members' = $Users
                                                    'ObjectId' = $Group.ObjectID
	                                            }
	                                            $Table.add($obj)
                                            }
                                            $Table";

        /// <summary>
        /// Emits one object per mailbox, with property names matching Office365Mailbox. -ResultSize
        /// Unlimited fetches every mailbox, and the warning preference hides cmdlet warnings.
        /// EmailAddresses is built the same way as a group's ProxyAddresses: uppercase 'SMTP'
        /// entries are dropped, each entry keeps the text after its last colon, values equal to
        /// PrimarySmtpAddress are skipped, and the rest are ', '-joined, or the result is an empty
        /// string.
        /// </summary>
        public static readonly string Mailboxes =
            @"$MailboxTable = New-Object 'System.Collections.Generic.List[System.Object]'
                                            $Mailboxes = Get-Mailbox -ResultSize Unlimited -WarningAction:silentlycontinue 
                                            Foreach ($Mailbox in $Mailboxes)
                                            {
	                                            $MailArray = New-Object 'System.Collections.Generic.List[System.Object]'
	                                            $MailboxAddresses = ($Mailbox.EmailAddresses | Where-Object { $_ -cnotmatch '^SMTP' })
	                                            foreach ($MailboxAddress in $MailboxAddresses)
	                                            {
		                                            $EquipEmailSplit = $MailboxAddress -split "":"" | Select-Object -Last 1
                                                    if($EquipEmailSplit -ne $Mailbox.PrimarySmtpAddress)
                                                    {
		                                                $MailArray.add($EquipEmailSplit)
                                                    }
	                                            }
	                                            $MailbxEMailsF = if($MailArray.length -eq 0) {""""} else {$MailArray -join "", ""}
	
	                                            $obj = [PSCustomObject]@{
		                                            'DisplayName' = $Mailbox.DisplayName
		                                            'PrimaryEmail' = $Mailbox.PrimarySmtpAddress
		                                            'EmailAddresses' = $MailbxEMailsF
                                                    'Alias' = $Mailbox.Alias
                                                    'RecipientType' = $Mailbox.RecipientType
                                                    'RecipientTypeDetails' = $Mailbox.RecipientTypeDetails
                                                    'UserPrincipalName' = $Mailbox.UserPrincipalName
                                                    'Identity' = $Mailbox.Identity
	                                            }
	                                            $MailboxTable.add($obj)
                                            }
                                            $MailboxTable";
        /// <summary>
        /// Lists the tenant's subscribed SKUs over the Azure AD connection.
        /// </summary>
        public static readonly string Licenses = "Get-AzureADSubscribedSku";

        #endregion

        #region Exchange

        /// <summary>
        /// Needs the imported Exchange session. The trailing space lets more parameters or a pipe
        /// be appended directly.
        /// </summary>
        public static readonly string Contacts = "Get-MailContact -ResultSize Unlimited ";

        /// <summary>
        /// Begins with a space and a pipe so it can follow a Get-MobileDevice call directly. It
        /// narrows each device to these properties, among them the statistics fields that
        /// GetMobileDevices000Statistics fills later.
        /// </summary>
        public const string GetMobileDevices000SelectProperties =
            @" | select -Property Identity, FriendlyName, DeviceFriendlyName, Name, 
		    DeviceId, Guid, DeviceImei, DeviceTelephoneNumber, DeviceMobileOperator, DeviceOS, DeviceOSLanguage, 
		    DeviceType, DeviceUserAgent, DeviceModel, UserDisplayName, OrganizationId, DeviceActiveSyncVersion, 
		    FirstSyncTime, WhenCreatedUTC, WhenChangedUTC, LastPingHeartbeat, LastSyncAttemptTime, LastSuccessSync, 
		    LastPolicyUpdateTime, DevicePolicyApplied, DevicePolicyApplicationStatus, Status, StatusNote, 
		    IsRemoteWipeSupported, DeviceWipeSentTime, DeviceWipeRequestTime, DeviceWipeAckTime, ClientType, 
		    DeviceAccessState, DeviceAccessStateReason, DevicePhoneNumber, NumberOfFoldersSynced, LastDeviceWipeRequestor
        
        ";

        /// <summary>
        /// Expects $ActiveSyncDevices from the text in front of it and $Splitter already in the
        /// session, since neither is created here. For each device it first copies FriendlyName
        /// into DeviceFriendlyName, then looks up statistics by the Guid cast to string. When
        /// statistics return, they overwrite the sync, policy, wipe and status fields and
        /// DeviceFriendlyName; otherwise the selected values stay. The output is $Splitter titled
        /// 'MobileDevices', followed by the device list.
        /// </summary>
        public const string GetMobileDevices000Statistics =
            @"

            $ListActiveSyncDeviceData = New-Object System.Collections.Generic.List[System.Management.Automation.PSObject]
            ForEach ($ActiveSyncDevice in $ActiveSyncDevices) 
            {
	            $ActiveSyncDeviceData = $ActiveSyncDevice
	            $ActiveSyncDeviceData.DeviceFriendlyName = $ActiveSyncDeviceData.FriendlyName
                [string]$ActiveSyncDeviceDataGuid = $ActiveSyncDeviceData.Guid

	            $ActiveSyncDeviceStatistics = Get-MobileDeviceStatistics $ActiveSyncDeviceDataGuid -WarningAction:silentlycontinue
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
        /// The leading '#…' line is a PowerShell comment. Every device is fetched, trimmed by the
        /// select fragment and then enriched one device at a time, so run time grows with the
        /// device count.
        /// </summary>
        public static readonly string GetMobileDevicesUnlimitedWithStatistics =
            @"#GetMobileDevicesUnlimitedWithStatistics
            $ActiveSyncDevices = Get-MobileDevice -ResultSize Unlimited " +
            GetMobileDevices000SelectProperties +
            GetMobileDevices000Statistics;


        /// <summary>
        /// Omits -ResultSize, so only the cmdlet's default number of devices is fetched and
        /// enriched. The select fragment supplies the space after the cmdlet name.
        /// </summary>
        public static readonly string GetMobileDevicesLimitedWithStatistics =
            @"#GetMobileDevicesWithStatistics
            $ActiveSyncDevices = Get-MobileDevice" +
            GetMobileDevices000SelectProperties +
            GetMobileDevices000Statistics;

        /// <summary>
        /// Has no statistics step, so it makes no per-device calls and emits no $Splitter.
        /// Statistics fields keep whatever the select step gives them.
        /// </summary>
        public static readonly string GetMobileDevicesUnlimited =
            @"#GetMobileDevices
            Get-MobileDevice " + ResultSizeUnlimited + GetMobileDevices000SelectProperties;

        /// <summary>
        /// Like GetMobileDevicesUnlimited but without -ResultSize, so the cmdlet's default limit
        /// applies.
        /// </summary>
        public static readonly string GetMobileDevicesLimited =
            @"#GetMobileDevices
            Get-MobileDevice " + GetMobileDevices000SelectProperties;

        #endregion

        #endregion
    }
}

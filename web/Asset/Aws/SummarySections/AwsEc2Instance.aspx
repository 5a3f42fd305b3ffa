<%@ Page Language="C#" AutoEventWireup="true" Inherits="Assets.AssetSections.Assets_AssetSections_AwsEc2Instance" %>
<% Server.Execute(GARTATRO.General.PathPrefix() + "Asset/Aws/SummarySections/Interfaces.aspx");
   Server.Execute(GARTATRO.General.PathPrefix() + "Asset/Aws/SummarySections/Volumes.aspx");
   Server.Execute(GARTATRO.General.PathPrefix() + "Asset/Aws/SummarySections/SecurityGroups.aspx"); %>

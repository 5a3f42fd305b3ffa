/*
 * Renders a VPC summary as raw HTML written straight to the response. It shows up to three
 * sections in a fixed order: subnets with expandable IPv6 detail rows, security groups, and
 * instances. Each section is written only when its list in AwsContainer is non-empty. For users
 * without feature access, each section shows a feature notice in place of its rows. The
 * constructor fills the shared string resource and dependencies once, and FrameworkInitialize
 * attaches them and installs the render delegate. Column headers and section headings come from
 * slices of that resource, so the markup written here must stay in step with the resource text.
 */
namespace ASP
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using GARTATRO.Models.AWS;
    public class asset_aws_summarysections_awsec2vpc_aspx : Assets.AssetSections.Assets_AssetSections_AwsEc2VPC, System.Web.IHttpHandler
    {
        /// <summary>
        /// Shared by every instance of this page type. The constructor sets it once the static
        /// resource and the dependency list are filled.
        /// </summary>
        private static bool __initialized;
        /// <summary>
        /// Holds the page's stored text. The render method reads header and heading markup from it
        /// by byte offset and length through WriteUTF8ResourceString.
        /// </summary>
        private static object __stringResource;
        /// <summary>
        /// Wrapped list of the page, code and master files, attached to each new instance in
        /// FrameworkInitialize.
        /// </summary>
        private static object __fileDependencies;

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            // The resource is attached before rendering can start, because every
            // WriteUTF8ResourceString call in the render method reads from it.
            this.SetStringResourcePointer(__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(__fileDependencies);
            // Turns on ASP.NET request validation for this request, so later reads of form, query
            // string or cookie values are checked for markup-like input.
            this.Request.ValidateInput();
        }

        private void __BuildControlTree(asset_aws_summarysections_awsec2vpc_aspx __ctrl)
        {
            #pragma warning disable 1030
            this.InitializeCulture();

            // With this delegate set, the page output comes from __Render__control1 and not from a
            // tree of child controls.
            this.SetRenderMethodDelegate(new RenderMethod(this.__Render__control1));
        }

        /// <summary>
        /// Writes the whole page body to __w in one pass. Each section that runs ends with the same
        /// closing markup and a line break, so sections stack vertically in the order subnets,
        /// security groups, instances.
        /// </summary>
        private void __Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer)
        {
            // When there is no container, the page writes nothing at all, not even section
            // headings.
            if (this.AwsContainer != null)
            {
                // An empty subnet list skips the whole subnet block, including its heading and the
                // "Show all" link.
                if (this.AwsContainer.AwsSubnets.Count > 0)
                {
                    // The expand column is needed when at least one subnet has an IPv6 block; for
                    // example subnets with 0, 2 and 1 blocks sum to 3, so every row gets the extra
                    // leading cell to keep the columns aligned.
                    bool allCollapsable = AwsContainer.AwsSubnets.Select(x => x.AwsSubnetIpv6CidrBlocks.Count).Sum() > 0;
                    // The outer table has two rows. The first holds the heading with its icon and
                    // the optional toggle link, and the second holds the inner data table.
                    __w.Write("\n");
                    __w.Write("<table width=\"100%\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\n");
                    __w.Write("    <tr>\n");
                    __w.Write("        <td width=\"50%\" valign=\"middle\" class=\"compmenu\" style=\"border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;\">\n");
                    __w.Write("            <img src=\"");
                    __w.Write(GARTATRO.General.PathPrefix());
                    __w.Write("images/awsSubnets.gif\" alt=\"\" width=\"16\" height=\"16\" hspace=\"1\" align=\"absbottom\" />\n");
                    __w.Write("            <strong>Subnets\n");
                    __w.Write("            </strong>\n");
                    __w.Write("            ");
                    // The "Show all" toggle is only written for licensed users, because unlicensed
                    // users never get the collapsable rows it would act on.
                    if (this.License.HasAccessToFeatures())
                    {
                        if (allCollapsable)
                        {
                            __w.Write("\n");
                            // The link starts with data-expanded set to 0 and the expand icon, the
                            // same starting values that each row's toggle icon uses below.
                            __w.Write("            <a data-expanded=\"0\" class=\"toggleAllBtn showdetails\" style=\"margin-left: 3px;\">\n");
                            __w.Write("                <img src=\"");
                            __w.Write(GARTATRO.General.PathPrefix());
                            __w.Write("images/expand.gif\" alt=\"\" width=\"9\" height=\"9\" />&nbsp;\n");
                            __w.Write("                        <span>Show all</span>\n");
                            __w.Write("            </a>\n");
                            __w.Write("            ");
                        }
                    }
                    __w.Write("\n");
                    __w.Write("        </td>\n");
                    __w.Write("    </tr>\n");
                    __w.Write("    <tr>\n");
                    __w.Write("        <td valign=\"top\">\n");
                    // The inner table opened here is closed by the shared closing markup after the
                    // license branch, whichever branch runs.
                    __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                    __w.Write("                <thead>\n");
                    __w.Write("                    <tr class=\"sml\">\n");
                    __w.Write("                        ");
                    // This header cell matches the leading expand cell written in each subnet row,
                    // so the two conditions must stay the same or the columns shift by one.
                    if (allCollapsable)
                    {
                        __w.Write("<td valign=\"middle\" class=\"tblcell\"></td>\n");
                        __w.Write("                        ");
                    }

                    // Writes the rest of the header row from the page's stored resource text,
                    // starting at offset 8976 and running 856 bytes, so the offset and length must
                    // match the stored resource.
                    this.WriteUTF8ResourceString(__w, 8976, 856, true);
                    // Unlicensed users see a feature notice instead of rows. The inner table is
                    // closed and reopened around the notice so that the closing markup written
                    // after this branch still has a table to close.
                    if (!this.License.HasAccessToFeatures())
                    {
                        __w.Write("\n");
                        __w.Write("            </table>\n");
                        __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                        __w.Write("                <tr>\n");
                        __w.Write("                    <td>\n");
                        __w.Write("                        ");
                        // Server.Execute writes the other page's output straight into the
                        // response, in order with this writer's output.
                        this.Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19");
                        __w.Write("\n");
                        __w.Write("                    </td>\n");
                        __w.Write("                </tr>\n");
                        __w.Write("            </table>\n");
                        __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                        __w.Write("                ");
                    }
                    else
                    {
                        // Row counter used only for striping; even rows get the "ne" class, so the
                        // first row is striped.
                        int count = 0;
                        // Subnets are written in list order. Each one produces one visible row
                        // and, when it has IPv6 blocks, one hidden detail row directly after it.
                        foreach (AwsSubnet subnet in this.AwsContainer.AwsSubnets)
                        {
                            __w.Write("\n");
                            __w.Write("                <tr class=\"");

                            // Only subnets with IPv6 blocks get the collapsableRow class that the
                            // toggle script targets. The class is written before the stripe class
                            // so that both can share one attribute.
                            if (subnet.AwsSubnetIpv6CidrBlocks.Count > 0)
                            {
                                __w.Write("collapsableRow ");
                            }
                            // Example: with three subnets, counts 0 and 2 get "ne", so the first
                            // and third rows are striped. A subnet at an odd count with no IPv6
                            // blocks ends up with an empty class attribute.
                            if ((count % 2) == 0)
                            {
                                __w.Write("ne");
                            }

                            __w.Write("\">\n");
                            __w.Write("                    \n");
                            __w.Write("                    ");
                            // When any subnet is collapsable, every row gets the expand cell, and
                            // subnets without IPv6 blocks leave it empty, so all rows keep the
                            // same number of columns.
                            if (allCollapsable)
                            {
                                __w.Write("\n");
                                __w.Write("                    <td class=\"lef\">\n");
                                __w.Write("                        ");
                                // Inside the expand cell only subnets with blocks get the toggle
                                // icon. For the others the cell stays empty but still occupies the
                                // column.
                                if (subnet.AwsSubnetIpv6CidrBlocks.Count > 0)
                                {
                                    __w.Write("   \n");
                                    __w.Write("                            <img src=\"");
                                    __w.Write(GARTATRO.General.PathPrefix());
                                    // The icon starts with data-expanded set to 0, matching the
                                    // hidden detail row written further down for the same subnet.
                                    __w.Write("images/expand.gif\" alt=\"\" width=\"9\" height=\"9\" class=\"toggleBtn\" data-expanded=\"0\" />\n");
                                    __w.Write("                        ");
                                }

                                __w.Write("\n");
                                __w.Write("                    </td> \n");
                                __w.Write("                    ");
                            }

                            __w.Write("\n");
                            __w.Write("                   \n");
                            __w.Write("                    <td class=\"lef\">\n");
                            __w.Write("                        <img src=\"");
                            __w.Write(GARTATRO.General.PathPrefix());
                            // The icon cell closes on this line. The data cells that follow must
                            // stay in the same order as the header columns in the resource slice.
                            __w.Write("images/network.gif\" alt=\"\" width=\"16\" height=\"16\" /></td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            // Each value is HTML-encoded before it is written, so characters such
                            // as < and & in subnet data appear as text and are not read as markup.
                            __w.Write(HttpUtility.HtmlEncode(subnet.SubnetId));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(subnet.AvailabilityZone));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(subnet.AvailableIpAddressCount));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(subnet.CidrBlock));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            // The two flags are shown as the words "yes" or "no", not as True or
                            // False.
                            __w.Write(HttpUtility.HtmlEncode(subnet.DefaultForAz ? "yes" : "no"));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(subnet.MapPublicIpOnLaunch ? "yes" : "no"));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(subnet.State));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            // Dates are formatted with the current user's date pattern followed by
                            // a 24-hour time, for example "dd-MM-yyyy HH:mm:ss" gives "05-03-2021
                            // 14:07:09".
                            __w.Write(HttpUtility.HtmlEncode(subnet.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">&nbsp;</td>\n");
                            __w.Write("                </tr>\n");
                            __w.Write("                ");
                            // The detail row is written hidden, right after its subnet row. The
                            // toggle relies on this position, so nothing may be written between
                            // the two rows.
                            if (subnet.AwsSubnetIpv6CidrBlocks.Count > 0)
                            {
                                __w.Write("\n");
                                // The detail row is hidden with an inline style and stays hidden
                                // until something changes its display.
                                __w.Write("                <tr style=\"display: none;\">\n");
                                __w.Write("                    ");
                                // These two empty cells line up the nested table under the
                                // subnet's data columns, past the expand cell and the icon cell.
                                if (allCollapsable)
                                {
                                    __w.Write("<td></td>\n");
                                    __w.Write("                    <td></td>\n");
                                    __w.Write("                    ");
                                }

                                // The two resource slices open the nested IPv6 table and its
                                // header, with the path prefix placed between them. Their offsets
                                // and lengths must match the stored resource.
                                this.WriteUTF8ResourceString(__w, 9832, 398, true);
                                __w.Write(GARTATRO.General.PathPrefix());
                                this.WriteUTF8ResourceString(__w, 10230, 861, true);

                                // The stripe counter restarts for each nested table, so the first
                                // block of every subnet is striped.
                                int ipv6count = 0;
                                // Blocks are written in list order, one row each, inside the
                                // nested table that the resource slices opened.
                                foreach (AwsSubnetIpv6CidrBlock block in subnet.AwsSubnetIpv6CidrBlocks)
                                {
                                    __w.Write("\n");
                                    __w.Write("                            <tr class=\"");
                                    // Example: with two blocks, the first (ipv6count 0) gets "ne"
                                    // and the second gets an empty class attribute.
                                    if ((ipv6count % 2) == 0)
                                    {
                                        __w.Write("ne");
                                    }

                                    __w.Write("\">\n");
                                    __w.Write("                                <td class=\"lef\">\n");
                                    __w.Write("                                    <img src=\"");
                                    __w.Write(GARTATRO.General.PathPrefix());
                                    __w.Write("images/awsipv6.png\" alt=\"\" width=\"16\" height=\"16\" /></td>\n");
                                    __w.Write("                                <td class=\"lef\" style=\"white-space: nowrap\">");
                                    __w.Write(HttpUtility.HtmlEncode(block.Ipv6CidrBlock));
                                    __w.Write("</td>\n");
                                    __w.Write("                                <td class=\"lef\" style=\"white-space: nowrap\">");
                                    __w.Write(HttpUtility.HtmlEncode(block.State));
                                    __w.Write("</td>\n");
                                    __w.Write("                                <td class=\"lef\" style=\"white-space: nowrap\">");
                                    // Uses the same user date pattern and 24-hour time as the
                                    // subnet row.
                                    __w.Write(HttpUtility.HtmlEncode(block.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                                    __w.Write("</td>\n");
                                    // The final cell has a width of 100%, so it takes up the
                                    // remaining space and keeps the data cells at their natural
                                    // width on the left.
                                    __w.Write("                                <td valign=\"middle\" class=\"lef\" width=\"100%\">&nbsp;</td>\n");
                                    __w.Write("                            </tr>\n");
                                    __w.Write("                            ");
                                    ipv6count++;
                                }

                                __w.Write("\n");
                                // Closes the nested table and then the cell and hidden row that
                                // hold it, balancing what the two resource slices opened.
                                __w.Write("                        </table>\n");
                                __w.Write("                    </td>\n");
                                __w.Write("                </tr>\n");
                                __w.Write("                ");
                            }

                            // The counter advances once per subnet, not per written row, so the
                            // hidden detail rows do not change the striping.
                            count++;
                        }
                    }

                    // Shared closing markup for the subnet section. It closes the inner table, its
                    // cell and row, and the outer table, then adds a line break before the next
                    // section. It runs after both license branches, which is why the unlicensed
                    // branch leaves a table open for it.
                    __w.Write("\n");
                    __w.Write("            </table>\n");
                    __w.Write("        </td>\n");
                    __w.Write("    </tr>\n");
                    __w.Write("</table>\n");
                    __w.Write("<br />\n");
                }

                // The security group and instance sections each open their heading and table from
                // resource slices. The path prefix is written between the two slices for the icon
                // URL.
                if (this.AwsContainer.AwsSecurityGroups.Count > 0)
                {
                    this.WriteUTF8ResourceString(__w, 11091, 256, true);
                    __w.Write(GARTATRO.General.PathPrefix());
                    // Together the two slices leave an inner table open, so the rows below and the
                    // closing markup after the branch fit into it.
                    this.WriteUTF8ResourceString(__w, 11347, 733, true);
                    // This uses the same close and reopen pattern as the subnet section, so the
                    // shared closing markup below stays balanced.
                    if (!this.License.HasAccessToFeatures())
                    {
                        __w.Write("\n");
                        __w.Write("            </table>\n");
                        __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                        __w.Write("                <tr>\n");
                        __w.Write("                    <td>\n");
                        __w.Write("                        ");
                        this.Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19");
                        __w.Write("\n");
                        __w.Write("                    </td>\n");
                        __w.Write("                </tr>\n");
                        __w.Write("            </table>\n");
                        __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                        __w.Write("                ");
                    }
                    else
                    {
                        // Security group rows carry no stripe class, unlike subnet rows. Each row
                        // holds an icon, the group id, the name, the last-changed time and a
                        // filler cell.
                        for (int loop1 = 0; loop1 < this.AwsContainer.AwsSecurityGroups.Count; loop1++)
                        {
                            __w.Write("\n");
                            __w.Write("                <tr>\n");
                            __w.Write("                    <td width=\"20\" align=\"center\" class=\"stippel\">\n");
                            __w.Write("                        <img src=\"");
                            __w.Write(GARTATRO.General.PathPrefix());
                            __w.Write("images/Security.png\" alt=\"\" width=\"16\" height=\"16\" /></td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsSecurityGroups[loop1].GroupId));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsSecurityGroups[loop1].Name));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            // Formatted with the current user's date pattern plus a 24-hour time,
                            // as in the subnet rows.
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsSecurityGroups[loop1].LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">&nbsp;</td>\n");
                            __w.Write("                </tr>\n");
                            __w.Write("                ");
                        }
                    }

                    // The same closing sequence as the subnet section: inner table, its cell and
                    // row, outer table, then a line break.
                    __w.Write("\n");
                    __w.Write("            </table>\n");
                    __w.Write("        </td>\n");
                    __w.Write("    </tr>\n");
                    __w.Write("</table>\n");
                    __w.Write("<br />\n");
                }

                // This section is skipped entirely when the network has no instances, and then no
                // heading is written either.
                if (this.AwsContainer.AwsInstances.Count > 0)
                {
                    this.WriteUTF8ResourceString(__w, 12080, 256, true);
                    __w.Write(GARTATRO.General.PathPrefix());
                    this.WriteUTF8ResourceString(__w, 12336, 1553, true);
                    // Each section checks the license and executes the notice page on its own. An
                    // unlicensed user who has subnets, security groups and instances therefore
                    // sees three notices.
                    if (!this.License.HasAccessToFeatures())
                    {
                        __w.Write("\n");
                        __w.Write("                </table>\n");
                        __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                        __w.Write("                <tr>\n");
                        __w.Write("                    <td>\n");
                        __w.Write("                        ");
                        this.Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19");
                        __w.Write("\n");
                        __w.Write("                    </td>\n");
                        __w.Write("                </tr>\n");
                        __w.Write("            </table>\n");
                        __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                        __w.Write("                ");
                    }
                    else
                    {
                        // One row per instance in list order, without striping.
                        for (int loop2 = 0; loop2 < this.AwsContainer.AwsInstances.Count; loop2++)
                        {
                            __w.Write("\n");
                            __w.Write("                <tr>\n");
                            __w.Write("                    <td width=\"20\" align=\"center\" class=\"stippel\">\n");
                            __w.Write("                        <img src=\"");
                            __w.Write(GARTATRO.General.PathPrefix());
                            __w.Write("images/aws_instance16.png\" alt=\"\" width=\"16\" height=\"16\" /></td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].Region));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].AvailabilityZone));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].AwsHost));
                            __w.Write("</td>\n");
                            // The instance name becomes a link to that asset's own page, built
                            // from the path prefix and an AssetID query value.
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\"><a href=\"");
                            __w.Write(GARTATRO.General.PathPrefix());
                            __w.Write("asset.aspx?AssetID=");
                            // AssetId is HTML-encoded inside the href so that it cannot break out
                            // of the attribute.
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].AssetId));
                            __w.Write("\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].Name));
                            __w.Write("</a></td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].InstanceId));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].State));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].InstanceType));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].ImageId));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].Platform));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].Architecture));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            // This HtmlEncode call gets an object rather than a string; the value
                            // is rendered as its string form.
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].CoreCount));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            // LastSeen, LastTried and LastChanged are each formatted separately
                            // with the user's date pattern and a 24-hour time.
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].LastSeen.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].LastTried.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">");
                            __w.Write(HttpUtility.HtmlEncode(this.AwsContainer.AwsInstances[loop2].LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                            __w.Write("</td>\n");
                            __w.Write("                    <td class=\"lef\" style=\"white-space: nowrap\">&nbsp;</td>\n");
                            __w.Write("                </tr>\n");
                            __w.Write("                ");
                        }
                    }

                    // Closes the instance section with the same sequence as the other two
                    // sections.
                    __w.Write("\n");
                    __w.Write("            \n");
                    __w.Write("            </table>\n");
                    __w.Write("        </td>\n");
                    __w.Write("    </tr>\n");
                    __w.Write("</table>\n");
                    __w.Write("<br />\n");
                }
            }

            #pragma warning restore 1030
        }

        public override int GetTypeHashCode()
        {
            // Returns a fixed value for this page type. Nothing is computed per instance.
            return 1599346624;
        }

        public override void ProcessRequest(System.Web.HttpContext context)
        {
            // Only hands the request to the base page, which runs the page lifecycle and so
            // reaches FrameworkInitialize and the render delegate.
            base.ProcessRequest(context);
        }

        /// <summary>
        /// Sets the virtual path on every instance, then fills the shared statics only on the first
        /// construction of this type.
        /// </summary>
        public asset_aws_summarysections_awsec2vpc_aspx()
        {
            // Assigned only inside the first-construction branch. Later instances never build the
            // list.
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Asset/Aws/SummarySections/AwsEc2VPC.aspx";
            // The string resource and file dependencies are loaded once per type and shared
            // through statics, so later instances of this page reuse them.
            if (ASP.asset_aws_summarysections_awsec2vpc_aspx.__initialized == false)
            {
                // This must run before FrameworkInitialize, which points this instance at the
                // shared resource.
                ASP.asset_aws_summarysections_awsec2vpc_aspx.__stringResource = this.ReadStringResource();
                // Six entries: this page, its code file, and both master pages with their code
                // files, so a change to any of them counts as a change to this page's
                // dependencies.
                dependencies = new string[6];
                dependencies[0] = "~/Asset/Aws/SummarySections/AwsEc2VPC.aspx";
                dependencies[1] = "~/Asset/Aws/SummarySections/AwsEc2VPC.aspx.cs";
                dependencies[2] = "~/asset.master";
                dependencies[3] = "~/asset.master.cs";
                dependencies[4] = "~/main.master";
                dependencies[5] = "~/main.master.cs";
                ASP.asset_aws_summarysections_awsec2vpc_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                // Set last, so the flag turns true only after both the resource and the dependency
                // list are stored.
                ASP.asset_aws_summarysections_awsec2vpc_aspx.__initialized = true;
            }

            return;
        }
    }
}

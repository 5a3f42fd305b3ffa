/*
 * Renders the network-interface table of an AWS asset's summary section as a page whose Licence
 * and Interfaces come from its base class Asset_Aws_Interfaces. The constructor fills two statics
 * once per type, and FrameworkInitialize hands them to every instance before building the control
 * tree. That tree holds no child controls. It only registers __Render__control1, which writes the
 * heading, then either a feature notice or one row per interface, then the closing markup. The
 * resource pointer must be set before rendering, since the heading is read from it by offset.
 */
namespace ASP
{
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public class asset_aws_summarysections_interfaces_aspx : Asset_Aws_Interfaces, System.Web.IHttpHandler
    {
        /// <summary>
        /// Shared by all instances of this page type; it turns true only after both statics below
        /// have been filled.
        /// </summary>
        private static bool __initialized;
        private static object __stringResource;
        private static object __fileDependencies;

        public asset_aws_summarysections_interfaces_aspx()
        {
            this.AppRelativeVirtualPath = "~/Asset/Aws/SummarySections/Interfaces.aspx";
            // The resource and file dependencies are read once per type and kept in statics. Every
            // later instance reuses them from FrameworkInitialize.
            if (!__initialized)
            {
                __stringResource = this.ReadStringResource();
                // Lists the page's own markup and code files and two master pages with their code
                // files as the page's file dependencies.
                __fileDependencies = this.GetWrappedFileDependencies(new string[]
                {
                    "~/Asset/Aws/SummarySections/Interfaces.aspx",
                    "~/Asset/Aws/SummarySections/Interfaces.aspx.cs",
                    "~/asset.master",
                    "~/asset.master.cs",
                    "~/main.master",
                    "~/main.master.cs"
                });
                __initialized = true;
            }
        }

        /// <summary>
        /// base.FrameworkInitialize runs first. The resource pointer is then set before
        /// __BuildControlTree registers the render method that reads from it.
        /// </summary>
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(__fileDependencies);
            // Turns on request validation, so reading form, query-string or cookie values that
            // look like markup throws HttpRequestValidationException.
            this.Request.ValidateInput();
        }

        private void __BuildControlTree(asset_aws_summarysections_interfaces_aspx __ctrl)
        {
            #pragma warning disable 1030
            this.Title = "";

            this.InitializeCulture();

            // Once a render delegate is set, the page's output comes from __Render__control1
            // rather than from rendering child controls.
            this.SetRenderMethodDelegate(new RenderMethod(this.__Render__control1));
        }

        private void __Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer)
        {
            // The table heading comes from the stored resource: 258 bytes from offset 1125, then
            // the path prefix, then 1341 bytes of header markup from offset 1383.
            this.WriteUTF8ResourceString(__w, 1125, 258, true);
            __w.Write(GARTATRO.General.PathPrefix());
            this.WriteUTF8ResourceString(__w, 1383, 1341, true);
            // Unlicensed users get the feature notice instead of the interface rows. The table is
            // closed and reopened around the notice so the closing markup after this branch stays
            // balanced.
            if (!this.Licence.HasAccessToFeatures())
            {
                __w.Write("\n");
                __w.Write("                </table>\n");
                __w.Write("            <table width=\"100%\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">\n");
                __w.Write("                <tr>\n");
                __w.Write("                    <td>\n");
                __w.Write("                        ");
                // Runs FeatureError.aspx within this same request, under the current path prefix,
                // with the query string shown.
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
                // An empty Interfaces collection writes the heading and closing markup with no
                // rows. Each interface yields one row of thirteen cells: an icon, eight text
                // values, two yes/no flags, two times and an empty last cell.
                foreach (var iface in this.Interfaces)
                {
                    __w.Write("\n");
                    __w.Write("                        <tr>\n");
                    __w.Write("                            <td width=\"20\" align=\"center\" class=\"stippel\">\n");
                    __w.Write("                                <img src=\"");
                    __w.Write(GARTATRO.General.PathPrefix());
                    __w.Write("images/Network.gif\" alt=\"\" width=\"16\" height=\"16\" /></td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    // Every value passes through HtmlEncode before it is written. A null value
                    // encodes to null, and writing a null string outputs nothing, so the cell
                    // stays empty.
                    __w.Write(HttpUtility.HtmlEncode(iface.NetworkInterfaceId));
                    __w.Write("</td>\n");
                    // The DNS name cell is capped at 180 pixels and cut off with an ellipsis. The
                    // full name stays readable in the title attribute, which is encoded as well
                    // because it sits inside an attribute value.
                    __w.Write("                            <td class=\"lef\" style=\"max-width: 180px; text-overflow: ellipsis; overflow: hidden;\"><span style=\"white-space: pre; text-overflow: '...';\" title=\"");
                    __w.Write(HttpUtility.HtmlEncode(iface.PrivateDnsName));
                    __w.Write("\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.PrivateDnsName));
                    __w.Write("</span></td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.PrivateIpAddress));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.SubnetId));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.MacAddress));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.OwnerId));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.Status));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    // The boolean becomes "yes" or "no" before it is encoded.
                    __w.Write(HttpUtility.HtmlEncode(iface.SourceDestCheck?"yes":"no"));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    __w.Write(HttpUtility.HtmlEncode(iface.DeleteOnTermination?"yes":"no"));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    // AttachTime and LastChanged use the current user's date pattern followed by a
                    // 24-hour time, for example "yyyy-MM-dd HH:mm:ss" gives "2021-03-05 14:07:09".
                    __w.Write(HttpUtility.HtmlEncode(iface.AttachTime.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                    __w.Write("</td>\n");
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">");
                    // User.Current() is looked up again for each time cell of each row.
                    __w.Write(HttpUtility.HtmlEncode(iface.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")));
                    __w.Write("</td>\n");
                    // The last cell of every row holds only a non-breaking space.
                    __w.Write("                            <td class=\"lef\" style=\"white-space: nowrap\">&nbsp;</td>\n");
                    __w.Write("                        </tr>\n");
                    __w.Write("                    ");
                }
            }

            // This closing markup is written on both paths. It closes the reopened table after the
            // notice just as it closes the normal table after the rows.
            __w.Write("\n");
            __w.Write("            </table>\n");
            __w.Write("        </td>\n");
            __w.Write("    </tr>\n");
            __w.Write("</table>\n");
            __w.Write("<br/>");
            #pragma warning restore 1030
        }

        /// <summary>
        /// Returns a fixed value that is the same for every instance of this type.
        /// </summary>
        public override int GetTypeHashCode()
        {
            return 1044437092;
        }

        /// <summary>
        /// Passes straight to the base Page, whose request processing calls FrameworkInitialize and
        /// then renders through the registered delegate.
        /// </summary>
        public override void ProcessRequest(System.Web.HttpContext context)
        {
            base.ProcessRequest(context);
        }
    }
}

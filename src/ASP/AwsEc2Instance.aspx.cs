/*
 * Renders an EC2 instance summary by running three other section pages into the same response, one
 * after another. The page builds no controls of its own. The constructor loads the page's string
 * resource and file dependency list into static fields once per type. FrameworkInitialize then
 * attaches these to each instance and installs a render delegate, and all output comes from that
 * delegate.
 */
namespace ASP
{
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class asset_aws_summarysections_awsec2instance_aspx : Assets.AssetSections.Assets_AssetSections_AwsEc2Instance, System.Web.IHttpHandler
    {
        /// <summary>
        /// Starts false and is set only after both shared statics have been filled. While it is
        /// false, the next constructor loads them again.
        /// </summary>
        private static bool __initialized;
        private static object __stringResource;
        private static object __fileDependencies;

        public asset_aws_summarysections_awsec2instance_aspx()
        {
            this.AppRelativeVirtualPath = "~/Asset/Aws/SummarySections/AwsEc2Instance.aspx";
            // The resource and dependency list are built once for this type and reused by all
            // later instances through the static fields.
            if (!__initialized)
            {
                __stringResource = this.ReadStringResource();
                __fileDependencies = this.GetWrappedFileDependencies(new string[]
                {
                    "~/Asset/Aws/SummarySections/AwsEc2Instance.aspx",
                    "~/Asset/Aws/SummarySections/AwsEc2Instance.aspx.cs",
                    "~/asset.master",
                    "~/asset.master.cs",
                    "~/main.master",
                    "~/main.master.cs"
                });
                __initialized = true;
            }
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            // The shared resource is attached before the control tree is built, so it is in place
            // before any rendering begins.
            this.SetStringResourcePointer(__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(__fileDependencies);
            // Turns on ASP.NET request validation, so later reads of form, query string or cookie
            // values are checked for markup-like input.
            this.Request.ValidateInput();
        }

        private void __BuildControlTree(asset_aws_summarysections_awsec2instance_aspx __ctrl)
        {
            #pragma warning disable 1030
            this.InitializeCulture();

            // Because a render delegate is set, the page output comes from __Render__control1 and
            // not from child controls.
            this.SetRenderMethodDelegate(new RenderMethod(this.__Render__control1));
        }

        private void __Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer)
        {
            // Each section page is executed in turn, and each one writes its own table into this
            // response, so this call order is the order the sections appear on the page.
            this.Server.Execute(GARTATRO.General.PathPrefix() + "Asset/Aws/SummarySections/Interfaces.aspx");
            this.Server.Execute(GARTATRO.General.PathPrefix() + "Asset/Aws/SummarySections/Volumes.aspx");
            this.Server.Execute(GARTATRO.General.PathPrefix() + "Asset/Aws/SummarySections/SecurityGroups.aspx");

            #pragma warning restore 1030
        }

        public override int GetTypeHashCode()
        {
            // Returns a fixed value for this page type. Nothing is computed per instance.
            return 5381;
        }

        public override void ProcessRequest(System.Web.HttpContext context)
        {
            // The handler entry point only hands the request to the base page, which runs the
            // normal page lifecycle, including FrameworkInitialize and rendering.
            base.ProcessRequest(context);
        }
    }
}

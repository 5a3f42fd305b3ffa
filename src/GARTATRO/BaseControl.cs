using System.Web.UI;
using System.Xml.Linq;

namespace GARTATRO
{
    /// <summary>
    /// The base page of a dashboard widget: the dashboard fetches it with its place on a tab
    /// (TabControlID); its settings (State) are kept with that place in tsysWebTabControls.
    /// </summary>
    public class BaseControl : Page
    {
        public XElement State { get; set; }

        public int TabControlID
        {
            get
            {
                int id;
                return int.TryParse(Request["TabControlID"], out id) ? id : 0;
            }
        }

        /// <summary>The widget's own address, where its settings form posts.</summary>
        public string FormAction
        {
            get { return Request.RawUrl; }
        }

        /// <summary>True when the widget's settings form was posted with its save button.</summary>
        public bool IsSaveState()
        {
            return Request.HttpMethod == "POST" && Request.Form["save"] != null;
        }

        /// <summary>Reads the widget's saved settings; State stays null when there are none.</summary>
        public void LoadState()
        {
            string state = DB.ExecuteScalar("SELECT Settings FROM tsysWebTabControls WHERE TabControlID = @id",
                DB.NewDBParameter("@id", TabControlID)) as string;
            State = string.IsNullOrEmpty(state) ? null : XElement.Parse(state);
        }

        public void SaveState()
        {
            DB.ExecuteNonQuery("UPDATE tsysWebTabControls SET Settings = @state WHERE TabControlID = @id",
                DB.NewDBParameter("@state", State == null ? "" : State.ToString(SaveOptions.DisableFormatting)),
                DB.NewDBParameter("@id", TabControlID));
        }
    }
}

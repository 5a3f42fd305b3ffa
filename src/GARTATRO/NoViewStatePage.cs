using System.Web.UI;

namespace GARTATRO
{
    /// <summary>A page that keeps no view state: nothing is written to the page or read back from it.</summary>
    public class NoViewStatePage : Page
    {
        protected override void SavePageStateToPersistenceMedium(object state)
        {
        }

        protected override object LoadPageStateFromPersistenceMedium()
        {
            return null;
        }
    }
}

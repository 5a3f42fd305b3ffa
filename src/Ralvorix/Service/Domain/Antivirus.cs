/*
 * Holds one antivirus product record for an asset: its name, an optional numeric state, optional
 * scanning and up-to-date flags, a change time, and the related Asset with AssetID.
 */
namespace Ralvorix.Service.Domain
{
    using System.Runtime.InteropServices;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;

    [ComVisible(false)]
    public class Antivirus : IEntity
    {
        public int Id { get; set; }

		public string DisplayName { get; set; }

		public int AssetID { get; set; }

		public int? ProductState { get; set; }

		public System.DateTime LastChanged { get; set; }

		public bool? onAccessScanningEnabled { get; set; }
		public bool? productUpToDate { get; set; }


		public Asset Asset { get; set; }

        public override string ToString()
        {
          // Returns the display name unchanged, so a null DisplayName yields null.
          return DisplayName;
        }
    }
}

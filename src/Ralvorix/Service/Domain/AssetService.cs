/*
 * Records one service's state on one asset and points to its shared description in
 * AssetServiceUni.
 */
namespace Ralvorix.Service.Domain
{
    using System;
    
    public class AssetService
    {
        public int ServiceId { get; set; }

        public int? AssetId { get; set; }

        public int? ServiceUniqueId { get; set; }

        /// <summary>
        /// ServiceUniqueId and this reference describe the same link; setting one does not update
        /// the other.
        /// </summary>
        public AssetServiceUni AssetServiceUni { get; set; }
        
        public bool AcceptPause { get; set; }
        
        public bool AcceptStop { get; set; }
        
        public bool DesktopInteract { get; set; }
        
        public bool? Started { get; set; }
        
        public int StartId { get; set; }
        
        public int StateId { get; set; }
        
        public DateTime LastChanged { get; set; }
    }
}

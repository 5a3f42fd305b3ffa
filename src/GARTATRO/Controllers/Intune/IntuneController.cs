using System;
using GARTATRO.DAL;
using GARTATRO.Models.Intune;

namespace GARTATRO.Controllers.Intune
{
    /// <summary>The scanned Intune devices that the asset pages show.</summary>
    public class IntuneController
    {
        private readonly IntuneRepository _intuneRepository;

        public IntuneController(IntuneRepository intuneRepository)
        {
            _intuneRepository = intuneRepository ?? throw new ArgumentException("intuneRepository");
        }

        /// <summary>Null when the asset is no Intune device.</summary>
        public IntuneDevice GetDeviceForAssetId(int assetId)
        {
            return _intuneRepository.GetDeviceForAssetId(assetId);
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.ActiveDirectory
{
    /// <summary>
    /// BitLocker Key linked to an asset
    /// </summary>
    [ComVisible(false)]
    public class BitLockerRecoveryKey
    {
        /// <summary>
        /// RecoveryKey is a secret; avoid writing it to logs or error text.
        /// </summary>
        public int Id { get; set; }
        public int AdObjectId { get; set; }
        public String RecoveryKey { get; set; }
    }
}

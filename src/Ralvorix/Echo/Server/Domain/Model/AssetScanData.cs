/*
 * Carries one scan of an asset with its own scan id, a file size held as a double, a date and the
 * raw scan bytes. Unlike AssetData it has no encryption step: Scan stores exactly the bytes it is
 * given. FileSize is stored separately, so nothing keeps it equal to Scan.Length.
 */
using System;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class AssetScanData
    {
        private Guid _agentId;
        private Guid _assetScanId;
        private double _fileSize;
        private DateTime _date;
        private byte[] _scan;

        public AssetScanData()
        {

        }

        public Guid AssetId
        {
            get { return _agentId; }
            set { _agentId = value; }
        }

        public Guid AssetScanId
        {
            get { return _assetScanId; }
            set { _assetScanId = value; }
        }

        public double FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public byte[] Scan
        {
            get { return _scan; }
            set { _scan = value; }
        }
    }
}

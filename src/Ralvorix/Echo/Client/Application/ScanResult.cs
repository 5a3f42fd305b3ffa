/*
 * Holds one scanned section together with its scan collections. The item list starts as an empty
 * list rather than null, but the setter accepts any replacement, null included.
 */
using Ralvorix.Echo.Client.BL.Scanning.Model;
using System.Collections.Generic;

namespace Ralvorix.Echo.Client.Application
{
    public class ScanResult
    {
        public ScanResult()
        {

        }

        private Section _ScanSection;
        private List<ScanCollection> _Items = new List<ScanCollection>();

        public Section ScanSection   {
           get { return _ScanSection;
            }


            set { _ScanSection = value;
            }
        }


        public List<ScanCollection> Items   {
           get { return _Items;
            }


            set { _Items = value;
            }
        }
    }
}

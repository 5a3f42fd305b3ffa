/*
 * Pairs a running scan thread with the time it started.
 */
using System;
using System.Threading;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class ScanThread
    {
        public DateTime Starttime;
     
        public Thread TheThread;
    }
}

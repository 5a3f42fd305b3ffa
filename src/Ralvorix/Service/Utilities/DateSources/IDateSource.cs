using System;

namespace Ralvorix.Service.Utilities.DateSources
{
    //an attempt to fake datetime.now as opposed to an active workaround
    public interface IDateSource
    {
        /// <summary>
        /// Lets the current time be replaced in tests.
        /// </summary>
        DateTime GetDate();
    }
}

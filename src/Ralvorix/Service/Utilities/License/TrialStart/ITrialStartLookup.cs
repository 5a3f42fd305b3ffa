/*
 * Returns the trial start as a nullable date and time.
 */
using System;

namespace Ralvorix.Service.Utilities.License.TrialStart
{
    public interface ITrialStartLookup
    {
        DateTime? GetTrialStart();
    }
}

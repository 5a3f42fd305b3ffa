/*
 * Sealed, serializable exception that only carries a message passed to the base Exception.
 */
using System;

namespace Ralvorix.Service.Utilities
{
    [Serializable]
    internal sealed class OperationFailedException : Exception
    {
        public OperationFailedException(string message)
            : base(message)
        {
        }
    }
}

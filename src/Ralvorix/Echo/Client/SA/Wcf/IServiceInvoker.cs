/*
 * Calls a delegate on a service of reference type T and returns R.
 */
using System;

namespace Ralvorix.Echo.Client.SA.Wcf
{
    public interface IServiceInvoker
    {
        R InvokeService<T, R>(Func<T, R> invokeHandler) where T : class;

    }
}

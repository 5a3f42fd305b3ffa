/*
 * Vpc is 1 and Ec2Classic 2; zero, the default, matches neither.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Enums
{
    [ComVisible(false)]
    public enum AwsContainerType
    {
        Vpc = 1,
        Ec2Classic
    }
}

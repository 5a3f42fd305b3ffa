/*
 * Defines a parameterless delegate that creates SMBiosItem instances.
 */
using Ralvorix.Scanning.Linux.Model;

namespace Ralvorix.Scanning.Linux
{
    public delegate SMBiosItem SMBiosItemCreator();
}

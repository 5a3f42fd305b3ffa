/*
 * The Windows predefined registry hive handles, held as uint because values such as 0x80000000
 * exceed the int range.
 */
namespace Ralvorix.Service.Utilities
{
    public enum RegHive : uint
    {
        HKEY_CLASSES_ROOT = 0x80000000,
        HKEY_CURRENT_USER = 0x80000001,
        HKEY_LOCAL_MACHINE = 0x80000002,
        HKEY_USERS = 0x80000003,
        HKEY_CURRENT_CONFIG = 0x80000005
    }
}

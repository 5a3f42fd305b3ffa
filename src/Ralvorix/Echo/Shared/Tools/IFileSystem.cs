/*
 * Reads and saves files by path. It compresses bytes, a Guid or a string with Zip, and bytes or a
 * string with GZip. UnZip accepts only a byte array.
 */
using System;

namespace Ralvorix.Echo.Shared.Tools
{
    public interface IFileSystem
    {
        byte[] GetFile(string path);
        byte[] GetFile(string path, string fileName);
        void SaveFile(string fileName, string filePath, byte[] content);
        byte[] Zip(byte[] buffer);
        byte[] Zip(Guid guid);
        byte[] Zip(string text);
        byte[] UnZip(byte[] toArray);

        byte[] GZip(byte[] data);
        byte[] GZip(string data);
    }
}

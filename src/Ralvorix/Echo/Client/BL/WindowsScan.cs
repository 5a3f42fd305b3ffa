/*
 * Keeps the results of a Windows computer scan as plain settable properties and provides helpers
 * for reading bytes. ChainedReader keeps a stack of in-memory readers and reads through them from
 * the top down, so bytes pushed later are read first. BufferedStreamReader pulls fixed-size chunks
 * from a stream into a ChainedReader only when the stack is empty, which keeps the stream in order
 * while still allowing data to be pushed back. ByteSearch finds a byte pattern with a single-byte
 * scan or with Knuth–Morris–Pratt.
 */
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.Services;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Shared.Tools;
using Ralvorix.Service.Domain;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;

namespace Ralvorix.Echo.Client.BL
{
    /// <summary>
    /// Holds only state: every property reads and writes its backing field directly, with no
    /// checks. Unset strings stay null and unset numbers stay zero, apart from the three fields
    /// given defaults below.
    /// </summary>
    public class WindowsScan: IComputerScan
    {
        /// <summary>
        /// Values rise in release order, with Other below all of them and OtherFuture at
        /// Int32.MaxValue above all, so "at least" tests can compare the numbers.
        /// </summary>
        public enum WindowsVersion
        {
            Other = -1,
            Unknown = 0,
            WinNT = 40,
            Win2000 = 50,
            WinXP = 51,
            Win2003 = 52,
            WinVista = 60,
            Win7 = 61,
            Win8 = 62,
            Win8_1 = 63,
            Win10 = 100,
            OtherFuture = Int32.MaxValue,
        }

        private bool _ModeDebug;
        private string _Windowsversion;
        private string _OScode;
        private string _OSVersion;
        private string _OSBuildnumber;
        private string _WindowsDescription;
        private string _WindowsOtherTypeDescription;
        private string _bias;
        private string _Uptime;
        private string _Username;
        private string _Userdomain;
        private string _Computername;
        private string _Computerdomain;
        private string _ComputerUnique;
        private string _LastknownIP;
        private string _LoggedOnUserSID;
        private string _Model;
        private string _Manufacturer;
        private string _SerialNumber;
        private string _MacAddress;
        private int _WindowsProducttype;
        private int _WindowsServicepack;
        private bool _IsWin2000;
        private bool _IsVistaOrHigher;
        private bool _IsWin7OrHigher;
        private bool _IsWin8_1OrHigher;
        private bool _IsWin10OrHigher;
        private bool _IsDomainController;
        private bool _PartOfDomain;
        private bool _IsWOW64;
        /// <summary>
        /// These three start as an empty string, DateTime.MinValue and UpdateStatus.Running instead
        /// of the type defaults.
        /// </summary>
        private string _failedversion = string.Empty;
        private DateTime _lastinventoryscan = DateTime.MinValue;
        private UpdateStatus _updatestatus = UpdateStatus.Running;

        public WindowsScan()
        {
            //Nothing to do here
        }

        public string FailedVersion
        {
            set
            {
                _failedversion = value;
            }
            get
            {
                return _failedversion;
            }
        }

        public bool ModeDebug
        {
            get
            {
                return _ModeDebug;
            }

            set
            {
                _ModeDebug = value;
            }
        }

        public string Windowsversion
        {
            set
            {
                _Windowsversion = value;
            }
            get
            {
                return _Windowsversion;
            }
        }

        public string OScode
        {
            set
            {
                _OScode = value;
            }
            get
            {
                return _OScode;
            }
        }

        public string OSVersion
        {
            set
            {
                _OSVersion = value;
            }
            get
            {
                return _OSVersion;
            }
        }

        public string OSBuildnumber
        {
            set
            {
                _OSBuildnumber = value;
            }
            get
            {
                return _OSBuildnumber;
            }
        }

        public string WindowsDescription
        {
            set
            {
                _WindowsDescription = value;
            }
            get
            {
                return _WindowsDescription;
            }
        }

        public string WindowsOtherTypeDescription
        {
            set
            {
                _WindowsOtherTypeDescription = value;
            }
            get
            {
                return _WindowsOtherTypeDescription;
            }
        }

        public string bias
        {
            set
            {
                _bias = value;
            }
            get
            {
                return _bias;
            }
        }

        public string Uptime
        {
            set
            {
                _Uptime = value;
            }
            get
            {
                return _Uptime;
            }
        }
        public string Username
        {
            set
            {
                _Username = value;
            }
            get
            {
                return _Username;
            }
        }
        public string Userdomain
        {
            set
            {
                _Userdomain = value;
            }
            get
            {
                return _Userdomain;
            }
        }
        public string Computername
        {
            set
            {
                _Computername = value;
            }
            get
            {
                return _Computername;
            }
        }
        public string Computerdomain
        {
            set
            {
                _Computerdomain = value;
            }
            get
            {
                return _Computerdomain;
            }
        }
        public string ComputerUnique
        {
            set
            {
                _ComputerUnique = value;
            }
            get
            {
                return _ComputerUnique;
            }
        }
        public string LastknownIP
        {
            set
            {
                _LastknownIP = value;
            }
            get
            {
                return _LastknownIP;
            }
        }
        public string LoggedOnUserSID
        {
            set
            {
                _LoggedOnUserSID = value;
            }
            get
            {
                return _LoggedOnUserSID;
            }
        }
        public string Model
        {
            set
            {
                _Model = value;
            }
            get
            {
                return _Model;
            }
        }
        public string Manufacturer
        {
            set
            {
                _Manufacturer = value;
            }
            get
            {
                return _Manufacturer;
            }
        }
        public string SerialNumber
        {
            set
            {
                _SerialNumber = value;
            }
            get
            {
                return _SerialNumber;
            }
        }
        public string MacAddress
        {
            set
            {
                _MacAddress = value;
            }
            get
            {
                return _MacAddress;
            }
        }
        public int WindowsProducttype
        {
            set
            {
                _WindowsProducttype = value;
            }
            get
            {
                return _WindowsProducttype;
            }
        }

        public int WindowsServicepack
        {
            set
            {
                _WindowsServicepack = value;
            }
            get
            {
                return _WindowsServicepack;
            }
        }

        public bool IsWin2000
        {
            set
            {
                _IsWin2000 = value;
            }
            get
            {
                return _IsWin2000;
            }
        }

        public bool IsVistaOrHigher
        {
            set
            {
                _IsVistaOrHigher = value;
            }
            get
            {
                return _IsVistaOrHigher;
            }
        }

        public bool IsWin7OrHigher
        {
            set
            {
                _IsWin7OrHigher = value;
            }
            get
            {
                return _IsWin7OrHigher;
            }
        }

        public bool IsWin8_1OrHigher
        {
            set
            {
                _IsWin8_1OrHigher = value;
            }
            get
            {
                return _IsWin8_1OrHigher;
            }
        }

        public bool IsWin10OrHigher
        {
            set
            {
                _IsWin10OrHigher = value;
            }
            get
            {
                return _IsWin10OrHigher;
            }
        }

        public bool IsDomainController
        {
            set
            {
                _IsDomainController = value;
            }
            get
            {
                return _IsDomainController;
            }
        }
        public bool PartOfDomain
        {
            set
            {
                _PartOfDomain = value;
            }

            get
            {
                return _PartOfDomain;
            }
        }
        
        public bool IsWOW64
        {
            set
            {
                _IsWOW64 = value;
            }
            get
            {
                return _IsWOW64;
            }
        }
     

        public DateTime LastInventoryScan
        {
            set
            {
                _lastinventoryscan = value;
            }
            get
            {
                return _lastinventoryscan;
            }
        }

        public UpdateStatus UpdateStatus
        {
            set
            {
                _updatestatus = value;
            }
            get
            {
                return _updatestatus;
            }
        }                             
    }
}

/// <summary>
/// A USB device entry for a scan result, written out through ToXml.
/// </summary>
public class UsbDevice : IScanResult
{
    private string deviceKey;
    private string deviceValue;
    private string manufacturer;

    public string DeviceKey
    {
        get
        {
            return deviceKey;
        }
        set
        {
            deviceKey = value;
        }
    }

    public string DeviceValue
    {
        get
        {
            return deviceValue;
        }
        set
        {
            deviceValue = value;
        }
    }

    public string Manufacturer
    {
        get
        {
            return manufacturer;
        }
        set
        {
            manufacturer = value;
        }
    }


    /// <summary>
    /// Writes three elements, each on its own line and indented by four spaces, in the order
    /// DeviceKey, Manufacturer, DeviceValue. There is no enclosing element, so the caller must
    /// supply one.
    /// </summary>
    public string ToXml()
    {
        System.Text.StringBuilder linesToWrite = new System.Text.StringBuilder();

        linesToWrite.AppendLine("    <DeviceKey>" + MyStrings.XMLEncode(DeviceKey) + "</DeviceKey>");
        linesToWrite.AppendLine("    <Manufacturer>" + MyStrings.XMLEncode(Manufacturer) + "</Manufacturer>");
        linesToWrite.AppendLine("    <DeviceValue>" + MyStrings.XMLEncode(DeviceValue) + "</DeviceValue>");
        return linesToWrite.ToString();
    }
}

/// <summary>
/// Reads through a stack of byte buffers as if they were one stream. The top buffer is read first;
/// when it runs out it is popped and disposed, and reading continues in the buffer below.
/// </summary>
sealed class ChainedReader
{
    private Encoding enc;

    /// <summary>
    /// With no argument, UTF-8 is used both to build readers and to encode the line-end characters.
    /// </summary>
    public ChainedReader() : this(Encoding.UTF8) {}

    /// <summary>
    /// The field initializer runs before either constructor body, so the stack always exists before
    /// SetEncoding runs.
    /// </summary>
    private readonly Stack<BinaryReader> stack = new Stack<BinaryReader>();

    public ChainedReader(Encoding enc) {
        SetEncoding(enc);
    }

    public Encoding GetEncoding() => enc;
    
    /// <summary>
    /// Applies only to readers pushed afterwards and to later line reads; readers already on the
    /// stack keep the encoding they were created with.
    /// </summary>
    public void SetEncoding(Encoding value) { enc = value; }

    public bool HasReaders() => stack.Any();

    /// <summary>
    /// Both throw InvalidOperationException when the stack is empty; callers check HasReaders
    /// first.
    /// </summary>
    public BinaryReader PeekReader() => stack.Peek();
    public BinaryReader PopReader() => stack.Pop();

    /// <summary>
    /// Pushing puts the data on top, so it is read before anything already on the stack.
    /// </summary>
    public void PushBytes(byte[] data)
    {
        stack.Push(new BinaryReader(new MemoryStream(data), GetEncoding()));
    }

    /// <summary>
    /// Requires at least one reader, because the first Peek throws on an empty stack. Returns -1
    /// only after every buffer is used up and popped.
    /// </summary>
    public int ReadByte() {
        BinaryReader currentStream = stack.Peek();
        int value;

        // An empty buffer is skipped at once: it is disposed and popped, and the loop tries the
        // next one.
        while ((value = currentStream.BaseStream.ReadByte()) == -1)
        {
            currentStream.Dispose();
            stack.Pop();

            if (!stack.Any())
                return -1;


            currentStream = stack.Peek();
        }

        return value;
    }

    /// <summary>
    /// Fills up to count bytes from one buffer after another and returns how many bytes it copied.
    /// This is less than count only when all buffers are used up.
    /// </summary>
    public int ReadBytes(byte[] buffer, int index, int count) {
        if (!HasReaders())
        {
            return 0;   
        }

        int bytesRead = 0;

        BinaryReader currentStream = stack.Peek();

        while (bytesRead < count && stack.Any())
        {
            int read = currentStream.Read(buffer, index + bytesRead, count - bytesRead);

            // A zero-length read means the top buffer is finished; NextReader disposes it and
            // moves to the buffer below, or ends the loop when none is left.
            if (read == 0)
            {
                currentStream = NextReader();

                if (currentStream == null)
                    break;
            }
            else
                bytesRead += read;
        }

        return bytesRead;
    }


    /// <summary>
    /// Same loop as ReadBytes, but BinaryReader decodes characters, so the count and the return
    /// value are in characters. The bytesRead name here counts characters.
    /// </summary>
    public int ReadChars(char[] buffer, int index, int count)
    {
        if (!HasReaders())
        {
            return 0;
        }

        int bytesRead = 0;

        BinaryReader currentStream = stack.Peek();

        while (bytesRead < count && stack.Any())
        {
            int read = currentStream.Read(buffer, index + bytesRead, count - bytesRead);

            if (read == 0)
            {
                currentStream = NextReader();

                if (currentStream == null)
                    break;
            }
            else
                bytesRead += read;
        }

        return bytesRead;
    }

    public byte[] ReadLineBytes()
    {
        bool emptyRead;
        return ReadLineBytes(out emptyRead);
    }

    /// <summary>
    /// Returns the bytes up to, but not including, the encoded line end. Every byte that occurs in
    /// the encoded '\r' is dropped. emptyRead is true when all buffers ran out before a line end,
    /// meaning the result is only part of a line. Returns null only when there are no readers.
    /// Example in UTF-8: the buffer "ab\r\ncd" gives "ab", then "cd" with emptyRead true.
    /// </summary>
    public byte[] ReadLineBytes(out bool emptyRead)
    {
        emptyRead = false;

        if (!HasReaders())
        {
            return null;
        }

        var currentStream = stack.Peek();

        // Encoded through the current encoding so multi-byte line ends can be matched; in UTF-8
        // these are the single bytes 13 and 10.
        byte[] slashr = GetEncoding().GetBytes(new[] { '\r' });
        byte[] slashn = GetEncoding().GetBytes(new[] { '\n' });

        int counter = 0;

        MemoryStream ms = new MemoryStream();

        while (true)
        {
            int b = currentStream.BaseStream.ReadByte();

            //end is reached
            while (b == -1)
            {
                stack.Pop();

                if (!stack.Any())
                {
                    emptyRead = true;
                    return ms.ToArray();
                }

                currentStream.Dispose();
                currentStream = stack.Peek();
                b = currentStream.BaseStream.ReadByte();
            }

            // counter is how many leading bytes of the encoded '\n' have matched so far; they are
            // held back and not written until the match either completes or fails.
            if (!slashr.Contains((byte)b))
            {
                if (b == slashn[counter])
                {  
                    counter++;

                }
                else
                {
                    // On a failed partial match, the held-back bytes are written first so no data
                    // is lost.
                    if (counter != 0)
                    {
                        byte[] buffer = slashn.Take(counter).ToArray();
                        ms.Write(buffer, 0, buffer.Length);
                    }

                    ms.Write(new[] { (byte)b }, 0, 1);
                    counter = 0;
                }

                // A complete '\n' match ends the line without writing its bytes.
                if (counter == slashn.Length)
                    break;
            }
        }

        return ms.ToArray();
    }

    public string ReadLine()
    {
        bool emptyRead;
        return ReadLine(out emptyRead);
    }

    /// <summary>
    /// Decodes with the encoding current at the time of the call; null passes through when there
    /// are no readers.
    /// </summary>
    public string ReadLine(out bool emptyRead)
    {
        byte[] read = ReadLineBytes(out emptyRead);

        if (read == null)
            return null;
        else
            return GetEncoding().GetString(read);

    }

    /// <summary>
    /// Pops and disposes the finished top reader; returns the new top, or null when the stack is
    /// empty.
    /// </summary>
    private BinaryReader NextReader()
    {
        stack.Pop().Dispose();

        if (!stack.Any())
        {
            return null;
        }
        else
            return stack.Peek();

    }

}

/// <summary>
/// An exception that carries only a message.
/// </summary>
[Serializable]
sealed class ReaderException : Exception
{
    public ReaderException(string message) : base(message) { }
}

/// <summary>
/// Reads bytes, characters or lines from a stream in chunks of chunkSize bytes, with support for
/// pushing data back through Unread. The stream is read only when the ChainedReader is empty, so
/// chunks stay in stream order and unread data always comes before the rest.
/// </summary>
sealed class BufferedStreamReader: IDisposable
{
    private readonly int chunkSize;
    private readonly Encoding encoding;
    private readonly Stream stream;
    private readonly ChainedReader collector;
    /// <summary>
    /// Set to true by a read that finds both the collector and the stream exhausted; it is never
    /// cleared.
    /// </summary>
    public  bool EndOfStream = false;

    /// <summary>
    /// UTF8Encoding(false) has an empty preamble, so by default no bytes are treated as a
    /// byte-order mark.
    /// </summary>
    public BufferedStreamReader(Stream stream):this (stream, new UTF8Encoding(false)) { }

    public BufferedStreamReader(Stream stream, Encoding encoding) : this(stream, encoding, 4096) {}

    public BufferedStreamReader(Stream stream, Encoding encoding, int chunkSize)
    {
        EndOfStream = false;

        this.stream = stream;
        this.collector = new ChainedReader(encoding);

        this.encoding = encoding;
        this.chunkSize = chunkSize;
    }

    /// <summary>
    /// The pushed bytes are returned by the next reads, before any buffered or not-yet-read stream
    /// data.
    /// </summary>
    public void Unread(byte[] data)
    {
        this.collector.PushBytes(data);
    }

    public void Unread(string str)
    {
        this.collector.PushBytes(encoding.GetBytes(str));
    }

    /// <summary>
    /// Closes only the wrapped stream; the in-memory readers are left as they are.
    /// </summary>
    public void Dispose()
    {
        this.stream.Close();
    }

    /// <summary>
    /// Loops because collector.ReadByte can return -1 when its buffers run out while the stream
    /// still holds data; each pass refills from the stream.
    /// </summary>
    public int ReadByte() {
        int value = -1;

        while (value == -1)
        {
            // Thanks to short-circuit evaluation, MoreData reads the stream only when the
            // collector is empty; otherwise a new chunk would be pushed on top of unread data and
            // read too early.
            if (!this.collector.HasReaders() && this.MoreData() == 0)
            {
                EndOfStream = true;
                return -1;
            }

            value = this.collector.ReadByte();
        }

        return value;
    }

    /// <summary>
    /// Keeps going until count bytes are copied or the stream is exhausted, and returns the number
    /// actually copied.
    /// </summary>
    public int ReadBytes(byte[] buffer, int index, int count) {
        int numRead = 0;

        while (numRead < count)
        {
            if (!this.collector.HasReaders() && this.MoreData() == 0)
            {
                EndOfStream = true;
                return numRead;
            }

            numRead += this.collector.ReadBytes(buffer, index + numRead, count - numRead);
        }

        return numRead;
    }

    /// <summary>
    /// Counts in characters. A multi-byte character split across two chunks is decoded by separate
    /// readers.
    /// </summary>
    public int ReadChars(char[] buffer, int index, int count)
    {
        int numRead = 0;

        while (numRead < count)
        {
            if (!this.collector.HasReaders() && this.MoreData() == 0)
            {
                EndOfStream = true;
                return numRead;
            }

            numRead += this.collector.ReadChars(buffer, index + numRead, count - numRead);
        }

        return numRead;
    }

    /// <summary>
    /// Collects line parts across chunk boundaries: while the collector reports emptyRead, the line
    /// is not finished, so another chunk is fetched and appended. At the end of the stream it
    /// returns whatever has been gathered, which may be an empty array but never null.
    /// </summary>
    public byte[] ReadLineBytes() {
        MemoryStream memory = new MemoryStream();
        bool emptyRead;

        do
        {
            if (!this.collector.HasReaders() && this.MoreData() == 0)
            {
                EndOfStream = true;
                return memory.ToArray();
            }

            byte[] data = this.collector.ReadLineBytes(out emptyRead);

            memory.Write(data, 0, data.Length);

        } while (emptyRead);

        return memory.ToArray();
    }

    public string ReadLine()
    {
        byte[] data = ReadLineBytes();
        return this.encoding.GetString(data);
    }

    /// <summary>
    /// Returns the preamble length when data starts with the encoding's preamble, and otherwise 0.
    /// An empty preamble skips the loop and returns 0.
    /// </summary>
    private int GetOffsetAndProcessBom(byte[] data) {
        byte[] bom = this.encoding.GetPreamble();

        bool bomFound = true;

        for (int i=0; i < bom.Length; i++)
        {
            if (bom[i] != data[i])
                bomFound = false;

        }

        if (!bomFound)
            return 0;

        return bom.Length;

    }

    /// <summary>
    /// Reads one chunk and pushes it without a leading preamble, then returns the number of raw
    /// bytes read, where 0 means the end of the stream. A chunk that held only preamble bytes
    /// pushes nothing, so the method reads again. Example with chunkSize 4096: 100 bytes read with
    /// no preamble pushes a 100-byte copy.
    /// </summary>
    private int MoreData() {
        byte[] data = new byte[this.chunkSize];

        int numRead = this.stream.Read(data, 0, data.Length);
        int startOffset = GetOffsetAndProcessBom(data);

        if (numRead - startOffset > 0)
        {
            // A full chunk with no preamble is pushed as it is; any other chunk is cut to exactly
            // the bytes read, minus the preamble.
            if (numRead == data.Length && startOffset <= 0)
            {
                this.collector.PushBytes(data);
                
            }
            else
            {

                byte[] dataPushed = new byte[numRead - startOffset];
                Buffer.BlockCopy(data, startOffset, dataPushed, 0, (numRead - startOffset));
                this.collector.PushBytes(dataPushed);
            }
        }
        else if (numRead > 0)
            return MoreData();

        return numRead;
    }

}

/// <summary>
/// Finds the first position of one byte array inside another.
/// </summary>
sealed class ByteSearch
{
    public ByteSearch () { }

    /// <summary>
    /// Returns the index where toFind first starts in input, or -1 if it is not found. toFind must
    /// hold at least one byte.
    /// </summary>
    static public int IndexOf(byte[] input, byte[] toFind) {

        // A one-byte pattern uses a linear scan, because KMPTable writes T[1] and so needs at
        // least two entries.
        if (toFind.Length == 1)
        {
            for (var i = 0; i < input.Length; i++)
            {
                if (input[i] == toFind[0])
                {
                    return i;
                }
            }
        }
        else
        {
            //Implements KMP algo: http://en.wikipedia.org/wiki/Knuth%E2%80%93Morris%E2%80%93Pratt_algorithm

            var m = 0;
            var i = 0;
            // m is where the current candidate match starts in input; i is how many pattern bytes
            // have matched so far. Example: for input {1,2,1,1,2,1,2} and toFind {1,2,1,2}, the
            // mismatch at i=3 moves to m=2, i=1, then to m=3, i=0, and the search returns 3.
            var T = KMPTable(toFind);

            while (m + i < input.Length)
            {
                if (toFind[i] == input[m + i])
                {
                    if (i == toFind.Length - 1)
                    {
                        return m;
                    }

                    i++;
                    continue;
                }

                // T[i] is how many pattern bytes are already known to match at the new start, so m
                // moves forward by i - T[i] without checking those bytes again. When T[i] is -1
                // (only when i is 0), the search restarts one byte further on.
                if (T[i] > -1)
                {
                    m = m + i - T[i];
                    i = T[i];
                }
                else
                {
                    m++;
                    i = 0;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Builds the failure table: T[pos] is the length of the longest proper prefix of
    /// input[0..pos-1] that is also a suffix of it. Example: {1,2,1,2} gives {-1,0,0,1}.
    /// </summary>
    static private int[] KMPTable(byte[] input)
    {
        var pos = 2;
        var cnd = 0;
        var T = new int[input.Length];

        // The fixed starting values: -1 marks that nothing can be reused at index 0, and a
        // one-byte prefix has no proper border, so T[1] is 0.
        T[0] = -1;
        T[1] = 0;

        while (pos < input.Length)
        {
            if (input[pos - 1] == input[cnd])
            {
                cnd++;
                T[pos] = cnd;
                pos++;
                continue;
            }
            else if (cnd > 0)
            {
                cnd = T[cnd];
                continue;
            }
            else
            {
                T[pos] = 0;
                pos++;
                continue;
            }
        }
        return T;
    }
}

/*
 * Opens a cartridge image for reading and writing, works out its byte order from the first four
 * bytes, and then moves 32-bit words between the file and the caller through one shared
 * FileStream. RomEndian.SwapBytes turns each word from file order into big-endian order and back.
 * The constructor must run first, and Close ends all access because every later call uses the
 * closed stream. Each read and write seeks on its own, so the stream position carries nothing from
 * one call to the next.
 */
using System;
using System.IO;

namespace SYRIRIA.N64
{
    public class ROM
    {
        private FileStream _stream;

        private string _path;
        private RomEndian _endian;
        private uint _size;

        private RomHeader _header;

        public string Path { get { return _path; } }
        public RomEndian Endian { get { return _endian; } }
        public uint Size { get { return _size; } }

        public RomHeader Header { get { return _header; } }
        
        public ROM(string path)
        {
            byte[] buffer = new byte[4];

            _path = path;

            _size = (uint)(new FileInfo(path)).Length;

            _stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);

            _stream.Read(buffer, 0, 4);
            
            // We need this because endian checking
            // should be performed on big-endian bytes only.
            byte[] tmp = new byte[] { buffer[3], buffer[2], buffer[1], buffer[0] };

            // On a little-endian host, reversing the bytes makes ToUInt32 return buffer[0] as the
            // most significant byte, so RomEndian sees the first word in file order.
            try
            {
                _endian = new RomEndian(BitConverter.ToUInt32(tmp, 0));
            }
            catch
            {
                // A file that is not a ROM is let go before the error reaches the caller.
                _stream.Close();
                throw;
            }

            // The header is built only after _endian is set, so any reads it makes through this
            // ROM already use the detected byte order.
            _header = new RomHeader(this);
        }

        public void Close()
        {
            _stream.Close();
        }

        public UInt32 ReadWord(long address)
        {
            byte[] buf = new byte[4];

            _stream.Seek(address, SeekOrigin.Begin);
            _stream.Read(buf, 0, 4);
            
            // Swap bytes to be sure they're in the proper order
            _endian.SwapBytes(buf, 0);

            // Assembles the word most significant byte first: bytes 0x12, 0x34, 0x56, 0x78 give
            // 0x12345678.
            return (uint)(buf[0] << 24) | (uint)(buf[1] << 16) | (uint)(buf[2] << 8) | buf[3];
        }

        public byte[] ReadBytes(long address, int amount)
        {
            // Only whole words can be swapped, so an amount of 6 throws while 8 is read.
            if (amount % 4 > 0)
                throw new ArgumentException("Cannot read an unaligned " +
                    "(not word) amount of bytes!");

            byte[] buf = new byte[amount];

            _stream.Seek(address, SeekOrigin.Begin);
            _stream.Read(buf, 0, amount);

            // Big-endian images are already in the order callers expect and are returned without
            // swapping.
            if (Endian != RomEndian.BigEndian)
                for (int i = 0; i < amount; i += 4)
                    _endian.SwapBytes(buf, i);

            return buf;
        }

        public void WriteBytes(byte[] bytes, long address)
        {
            if ((bytes.Length & 0x03) > 0)
                throw new ArgumentException("Cannot write an unaligned " +
                    "(not word) amount of bytes!");

            // The swap works in place, so a copy keeps the caller's array unchanged.
            byte[] buf = new byte[bytes.Length];
            bytes.CopyTo(buf, 0);

            // Unlike ReadBytes, this runs the swap for every byte order before the bytes are
            // written.
            for (int i = 0; i < bytes.Length; i += 4)
                _endian.SwapBytes(buf, i);

            _stream.Seek(address, SeekOrigin.Begin);
            _stream.Write(buf, 0, bytes.Length);
        }
        
        public void WriteWord(long address, uint word)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(word >> 24);
            bytes[1] = (byte)(word >> 16);
            bytes[2] = (byte)(word >> 8);
            bytes[3] = (byte)(word & 0xFF);
            _endian.SwapBytes(bytes, 0);
            
            _stream.Seek(address, SeekOrigin.Begin);
            _stream.Write(bytes, 0, 4);
        }
    }
}

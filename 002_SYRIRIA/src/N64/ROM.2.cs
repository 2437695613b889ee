/*
 * Opens an N64 ROM image for reading and writing, detects its byte order from the first word, and
 * converts words between that order and big-endian on each read and write. The constructor must
 * set the byte order before RomHeader is built, because the header reads its words through
 * ReadWord.
 */
using System;
using System.IO;

namespace SYRIRIA.N64
{
	public class ROM
	{
		private FileStream _stream;
		
		private string _path;
		public string Path {
			get {
				return _path;
			}
		}
		
		private RomEndian _endian;
		public RomEndian Endian {
			get {
				return _endian;
			}
		}
		
		private uint _size;
		public uint Size {
			get {
				return _size;
			}
		}
		
		private RomHeader _header;
		public RomHeader Header {
			get {
				return _header;
			}
		}
		
		public ROM(string path)
		{
			byte[] buf = new byte[4];
			_path = path;
			_size = (uint)(new System.IO.FileInfo(path)).Length;
			_stream = new System.IO.FileStream(path,
			                                   FileMode.Open,
			                                   System.IO.FileAccess.ReadWrite);
			_stream.Read(buf, 0, 4);
			// Reversing the bytes lets BitConverter on a little-endian machine read them as a
			// big-endian word: bytes 80 37 12 40 give 0x80371240.
			byte[] le = new byte[4]{buf[3],buf[2],buf[1],buf[0]};
			try
			{
				_endian = new RomEndian(BitConverter.ToUInt32(le, 0));
			}
			catch
			{
				// A file that is not a ROM is let go before the error reaches the caller.
				_stream.Close();
				throw;
			}
			_header = new RomHeader(this);
		}
		
		public void Close()
		{
			_stream.Close();
		}
		
		public uint ReadWord(long address)
		{
			byte[] buf = new byte[4];
			_stream.Seek(address, SeekOrigin.Begin);
			_stream.Read(buf, 0, 4);
			// After the swap the buffer is in big-endian order, which the shifts below then
			// assemble.
			_endian.SwapBytes(buf, 0);
			return ((uint)buf[0]<<24)|
			       ((uint)buf[1]<<16)|
			       ((uint)buf[2]<<8)|
			        (uint)buf[3];
		}
		
		public byte[] ReadBytes(long address, int amount)
		{
			// Swapping works on whole four-byte words, so the amount must be a multiple of four.
			if (amount % 4 > 0)
				throw new System.ArgumentException("Cannot read an unaligned (not word) amount of bytes!");
			byte[] r = new byte[amount];
			_stream.Seek(address, SeekOrigin.Begin);
			_stream.Read(r, 0, amount);
			
			if (Endian != RomEndian.BigEndian)
			{
				for (int i = 0; i < amount; i+=4)
				{
					_endian.SwapBytes(r, i);
				}
			}
			return r;
		}
		
		public void WriteBytes(byte[] bytes, long address)
		{
			if ((bytes.Length & 3) > 0)
				throw new System.ArgumentException("Cannot write an unaligned (not word) amount of bytes!");
			// Works on a copy so the caller's array keeps its byte order; each swap is its own
			// inverse, so it turns big-endian words back into the file's order.
			byte[] swapped = new byte[bytes.Length];
			bytes.CopyTo(swapped, 0);
			for (int i = 0; i < bytes.Length; i+=4)
			{
				_endian.SwapBytes(swapped, i);
			}
			_stream.Seek(address, SeekOrigin.Begin);
			_stream.Write(swapped, 0, bytes.Length);
		}
		
		public void WriteWord(long address, uint word)
		{
			byte[] w = new byte[4];
			w[0] = (byte)(word >> 24);
			w[1] = (byte)(word >> 16);
			w[2] = (byte)(word >> 8);
			w[3] = (byte)(word & 0xFF);
			_endian.SwapBytes(w, 0);
			_stream.Seek(address, SeekOrigin.Begin);
			_stream.Write(w, 0, 4);
		}
	}
}

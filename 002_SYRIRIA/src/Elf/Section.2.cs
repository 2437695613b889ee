/*
 * Describes a named address range by start and end, with Size derived as end minus start; the
 * constructors store start plus size as the end, so start 0x80000000 with size 0x100 ends at
 * 0x80000100.
 */
using System;

namespace SYRIRIA.Elf
{

	public class Section
	{
		private string _name;
		public string Name
		{
			get{ return _name; }
			set{ _name = value; }
		}
		
		private uint _start;
		public uint AddressStart
		{
			get{ return _start; }
			set{ _start = value; }
		}
		
		private uint _end;
		public uint AddressEnd
		{
			get{ return _end; }
			set{ _end = value; }
		}
		
		public uint Size
		{
			get{ return (AddressEnd-AddressStart); }
			// Setting Size moves the end, while setting AddressStart alone leaves the end in place
			// and so changes Size.
			set{ AddressEnd = (AddressStart + value); }
		}
		
		private uint _flags;
		public uint Flags
		{
			get{ return _flags; }
			set{ _flags = value; }
		}
		
		public Section (string name,uint address_start,uint size)
		{
			Name = name;
			AddressStart = address_start;
			AddressEnd   = AddressStart + size;
		}
		
		public Section (string name,uint address_start,uint size,uint flags)
		{
			Name = name;
			AddressStart = address_start;
			AddressEnd   = AddressStart + size;
			Flags = flags;
		}
	}

}

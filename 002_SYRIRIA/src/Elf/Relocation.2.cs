/*
 * Holds one relocation: a type code, the address it patches, and either a symbol name or a
 * resolved target address, depending on which constructor is used; the other one keeps its default
 * of null or zero.
 */
using System;

using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.Elf
{
	public class Relocation
	{
		private uint   _type;
		private uint   _location;
		private uint   _target;
		private string _symbol;
		
		public uint Type
		{
			get{ return _type; }
			set{ _type = value; }
		}
		
		public uint Location
		{
			get{ return _location; }
			set{ _location = value; }
		}
		
		public string Symbol
		{
			get{ return _symbol; }
			set{ _symbol = value; }
		}
		
		public uint Target
		{
			get{ return _target; }
			set{ _target = value; }
		}
		
		/// <summary>
		/// Only the type is named here; location and target are left out, and unlisted types give
		/// "(undefined)".
		/// </summary>
		public override string ToString()
		{
			switch(this.Type)
			{
				case (uint)RelocationTypes.R_MIPS_32:   return "R_MIPS_32";
				case (uint)RelocationTypes.R_MIPS_HI16: return "R_MIPS_HI16";
				case (uint)RelocationTypes.R_MIPS_LO16: return "R_MIPS_LO16";
				case (uint)RelocationTypes.R_MIPS_26:   return "R_MIPS_26";
				default: return "(undefined)";
			}
		}
		
		public Relocation(uint type,uint location,string symbol)
		{
			Type = type;
			Location = location;
			Symbol = symbol;
		}
		
		public Relocation(uint type,uint location, uint target)
		{
			Type = type;
			Location = location;
			Target = target;
		}
	}

}

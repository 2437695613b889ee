/*
 * Loads an overlay binary mapped at a given entry point and decodes its trailing header and
 * relocation table. The file's last word is the distance back from the end to five header words:
 * the .text, .data, .rodata and .bss sizes, then the relocation count. Sections are laid out back
 * to back from the entry point, and each relocation word becomes Relocation records with resolved
 * targets.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace SYRIRIA.Zelda64
{
	public class Overlay
	{		
		uint _entry_point;
		public uint EntryPoint
		{
			get{ return _entry_point; }
			set{ _entry_point = value; }
		}
		
		SYRIRIA.Elf.Section[] _sections = new SYRIRIA.Elf.Section[4];
		public SYRIRIA.Elf.Section[] Sections
		{
			get{ return _sections; }
		}
		
		byte[] _data;
		public byte[] Data 
		{
			get{ return _data; }
		}
		
		List<SYRIRIA.Elf.Relocation> _relocations = new List<SYRIRIA.Elf.Relocation>();
		public SYRIRIA.Elf.Relocation[] Relocations
		{
			get{ return _relocations.ToArray (); }
		}
		
		public uint GetWord(uint address)
		{
			// The address is taken relative to EntryPoint; the byte swap turns BitConverter's
			// host-order read into big-endian order on a little-endian host, so bytes 3C 04 80 10
			// give 0x3C048010.
			uint w = BitConverter.ToUInt32(_data,(int)(address-(int)EntryPoint));
			uint b = (w>>24) | ((w&0x00FF0000)>>8) | ((w&0x0000FF00)<<8) | (w<<24);
			return b;
		}
		
		public Overlay (string file,uint ep)
		{
			uint ci,i;
			uint c = ep;
			uint[] header = new uint[5];
			uint[] reg_v0 = new uint[32];
			uint[] reg_v0d = new uint[32];
			
			_entry_point = ep;		
			
			_data = File.ReadAllBytes(file);
			
			ci = GetWord(EntryPoint + (uint)_data.Length - 4);
			
			for(i = 0; i < 5; i++)
			{
				header[i] = GetWord(EntryPoint + ((uint)_data.Length - ci) + (i*4));
			}
			
			ci = header[4];
			
			_sections[0] = new SYRIRIA.Elf.Section(".text",c,header[0]);
			c += header[0];
			_sections[1] = new SYRIRIA.Elf.Section(".data",c,header[1]);
			c += header[1];
			_sections[2] = new SYRIRIA.Elf.Section(".rodata",c,header[2]);
			c += header[2];
			_sections[3] = new SYRIRIA.Elf.Section(".bss",c,header[3]);
			c += header[3];
			
			uint table = GetWord(EntryPoint + (uint)_data.Length - 4);
			
			for(i = 0; i < ci; i++)
			{
				uint r = GetWord((uint)EntryPoint + ((uint)_data.Length - table) + 20 + (i*4));
				// The top two bits pick the section, counted from 1; bits 24 to 28 give the type;
				// the low 24 bits are the offset. For example, 0x45000010 is .text offset 0x10,
				// type 5.
				uint address = _sections[(r >> 30)-1].AddressStart + (r & 0xFFFFFF);
				uint type = (r >> 24) & 0x1f;
				
				SYRIRIA.MIPS.ISA.Instruction op = new SYRIRIA.MIPS.ISA.Instruction( GetWord(address) );
				
				// A high-half entry is remembered, shifted into the upper half as LUI loads it, per
				// target register; each low half that uses that register as its base or source adds
				// to it.
				if(type == 5) // R_MIPS_HI16
				{
					reg_v0[op.RT] = op.Immediate << 16;
					reg_v0d[op.RT] = address;
				}
				else if (type == 6 && reg_v0[op.RS] != 0) // R_MIPS_LO16
				{
					// The low immediate is sign-extended, so a high half of 0x80810000 plus 0xFFF0
					// gives 0x8080FFF0. Each such low half emits another HI16 record for the same
					// LUI, and a low half whose register holds no high half is skipped.
					uint target = (uint)(reg_v0[op.RS] + (short)op.Immediate);
					
					Elf.Relocation o1 = new Elf.Relocation(5,reg_v0d[op.RS],target);
					Elf.Relocation o2 = new Elf.Relocation(6,address,target);
					_relocations.Add(o1);
					_relocations.Add(o2);
				}
				else if (type == 4) // R_MIPS_26
				{
					Elf.Relocation r1 = new Elf.Relocation(type,address,op.Target | 0x80000000);
					_relocations.Add(r1);		
				}
				else if (type == 2) // R_MIPS_32
				{
					Elf.Relocation r1 = new Elf.Relocation(type,address,op.Word);
					_relocations.Add(r1);	
				}
			}
		}
	}
}

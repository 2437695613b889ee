/*
 * Holds one fingerprint in memory: instruction words with a mask for each word, plus names,
 * relocations and descriptive text. The byte-array constructor unpacks big-endian masks and
 * instructions. Match then masks words of a code buffer and compares them against the stored ones.
 * Equality looks only at length and instructions, and the == and != operators route to it.
 */
using System;
using System.Collections.Generic;

using SYRIRIA.MIPS.ISA;
using SYRIRIA.Elf;

namespace SYRIRIA.MIPS.Fingerprints
{
	public class Fingerprint
	{
		private List<string> names = new List<string>();
		private List<Relocation> relocations = new List<Relocation>();
		private int relocation_count;
		private string comment;
		private string source;
		private string md5;
		private int length;
		private string disassembly;
		private string c_compare_func;
		private uint[] masks;
		private Instruction[] insns;
		private List<Instruction> _oinsn;
		
		
		
		public List<string> Names { get { return names; } set { names = value; } }
		public List<Relocation> Relocations { get { return relocations; } set { relocations = value; } }
		public int RelocationCount { get { return relocation_count; } set { relocation_count = value; } }
		public string Comment { get { return comment; } set { comment = value; } }
		public string Source { get { return source; } set { source = value; } }
		public string Md5 { get { return md5; } set { md5 = value; } }
		public int Length { get { return length; } set { length = value; } }
		public string Disassembly { get { return disassembly; } set { disassembly = value; } }
		public Instruction[] Instructions { get { return insns; } set { insns = value; } }
		public uint[] Masks { get { return masks; } set { masks = value; } }
		public List<Instruction> OriginalInstructions { get { return _oinsn; } set { _oinsn = value; } }

		public override string ToString()
		{
			string str = "";
			if (Names.Count > 1)
			{
				for (int i = 0; i < Names.Count; i++) 
				{
					str += Names[i];
					if (i + 1 != Names.Count)
					{
						str += ", ";
					}
				}
			}
			else if(Names.Count== 1)
			{
				str += Names[0];
			}
			else
			{
				str += "<undefined>";
			}
			
			return str;
		}
		
		/// <summary>
		/// Both byte arrays hold 4-byte big-endian words, and insn must be no longer than msks
		/// because the instruction array is sized from msks.
		/// </summary>
		public Fingerprint(int rc, string cmt, string src, string md5, int len, string disa, string ccmp, byte[] msks, byte[] insn)
		{
			relocation_count = rc;
			comment = cmt;
			source = src;
			this.md5 = md5;
			length = len;
			disassembly = disa;
			c_compare_func = ccmp;
			
			masks = new uint[msks.Length / 4];
			for (int i = 0; i < msks.Length; i += 4) {
				// The first byte is the most significant, so the bytes FF FF 00 00 become the mask
				// 0xFFFF0000.
				masks[i / 4] = (uint)((msks[i] << 24) | (msks[i + 1] << 16) | (msks[i + 2] << 8) | (msks[i + 3]));
			}
			insns = new Instruction[msks.Length / 4];
			for(int i = 0; i < insn.Length; i += 4) {
				insns[i / 4] = new Instruction(insn, i);
			}
		}

		public Fingerprint()
		{
		}

		/// <summary>
		/// Length counts bytes, so the loop moves one word per step. A masked mismatch returns
		/// false at once, and a fingerprint that does not fit in the data from offset is no match.
		/// </summary>
		public bool Match(byte[] data, int offset)
		{			
			if (offset + Length > data.Length)
				return false;
			for (int i = 0; i < Length && offset < data.Length; i += 4, offset += 4)
			{
				Instruction compareInsn = new Instruction(data, offset);
				// The buffer word is ANDed with its mask and must then equal the stored word
				// exactly; mask 0xFC000000, for example, keeps only the top six bits.
				uint maskedWord = (uint)compareInsn & masks[i / 4];
				uint storedWord = (uint)insns[i / 4];
				
				if ( maskedWord != storedWord)
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Compares Length and then each instruction in order; names, masks and relocations play no
		/// part. Null or an object of another type is never equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			Fingerprint other = obj as Fingerprint;
			
			if ((object)other == null || Length != other.Length)
			{
				return false;
			}
			
			int i = 0;
			
			for (int len = Instructions.Length; i < len; i++) 
			{
				if (Instructions[i] != other.Instructions[i])
				{
					return false;
				}
			}
				
			return true;
		}
		
		/// <summary>
		/// Both operators go through object.Equals, which gives null == null and no throw on a null.
		/// </summary>
		public static bool operator == (Fingerprint f1, Fingerprint f2)
		{
			return Equals(f1, f2);
		}
		
		public static bool operator != (Fingerprint f1, Fingerprint f2)
		{
			return !Equals(f1, f2);
		}
		
	}
}

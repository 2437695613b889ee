using System;
using System.Collections.Generic;
using System.Linq;

namespace SYRIRIA
{
	/// <summary>
	/// A gameshark or action replay cheat code.
	/// </summary>
	public class GamesharkCode
		:
		System.IComparable
	{
		/// <summary>
		/// Output bitfield for the 19-bit cheat code address.
		/// </summary>
		protected uint _address;
		/// <summary>
		/// Output bitfield for the 16 bit cheat code value.
		/// </summary>
		protected uint _value;

		/// <summary>
		/// Gets or sets the nineteen-bit address field for the cheat code.
		/// </summary>
		public uint Address
		{
			get { return _address; }
			set { _address = value; }
		}
		/// <summary>
		/// Gets or sets the sixteen bit value field for the cheat code.
		/// </summary>
		public uint Value
		{
			// Only the low 16 bits are kept, both on write and on read.
			get { return _value & 0xFFFF; }
			set { _value = (value & 0xFFFF); }
		}

		/// <summary>
		/// Compares `obj` relitive to the current instance.
		/// </summary>
		/// <param name="obj">An object to compare to.</param>
		/// <returns>The index of the current object relitive to obj.</returns>
		public int CompareTo(Object obj)
		{
			if (obj is GamesharkCode)
			{
				GamesharkCode c = (GamesharkCode)obj;
				return Address.CompareTo(c.Address);
			}
			throw new ArgumentException("Object is not a `GamesharkCode`.");
		}
		/// <summary>
		/// Returns the cheat code as a string, displayed in an eight and four digit hexadecimal code.
		/// </summary>
		/// <returns>Eight and four digit hexadecimal code.</returns>
		public override string ToString()
		{
			return string.Format("{0:X8} {1:X4}", Address, Value);
		}
		/// <summary>
		/// Convert the instance of the `GamesharkCode` to a code that will run. This is eqiuvelent to casting something to a raw pointer.
		/// </summary>
		/// <returns>The executable code.</returns>
		public uint GetRealAddr()
		{
			// This keeps the low 23 bits and sets the top bit. For example, 0x81234567 gives
			// 0x80234567.
			return (Address & 0x7FFFFF) | 0x80000000;
		}

		/// <summary>
		/// Optimizes an array of `GamesharkCode` to minimize memory footprint. This will not garrentee it actually fits on the disk.
		/// </summary>
		/// <param name="codes">The codes being optimized.</param>
		/// <returns>The optimized list of codes.</returns>
		public static List<GamesharkCode> Optimize(GamesharkCode[] codes)
		{
			//Compress if the following conditions are true:
			//  * Address and Value fields are linear.
			//To make compressed codes, set the address to 0x50000000 | (Length << 8) (Address >> 24), then the compressed instruction.

			int i;

			// The output holds plain codes plus header codes. A header has 0x50 in the top byte,
			// the run length in bits 15:8 and the address step in bits 7:0. Its Value is the
			// per-step value change. The first code of the run follows it.
			List<GamesharkCode> output = new List<GamesharkCode>();

			//Recieved codes are not sorted, and so need sorting.
			Array.Sort<GamesharkCode>(codes);

			//Find every compressable instruction.
			for (i = 0; i < codes.Length; ++i)
			{
				int NumExpansion = 0;

				//Do not attempt compression if not enough instructions available.
				//At least 3 instructions will be processed in one compress block if possible.
				if (i + 1 == codes.Length)
				{
					//Last element, no compression, exit
					output.Add(codes[i]);
					// A single remaining code cannot start a run.
					break;
				}

				uint n = 1;
				// The subtractions are unsigned and wrap. Values 0x0003 then 0x0001 give dValue
				// 0xFFFFFFFE. Value keeps 0xFFFE, and Expand reads that back as -2.
				uint dAddr = codes[i + 1].Address - codes[i].Address;
				uint dValue = codes[i + 1].Value - codes[i].Value;
				for (int j = i + 1; j < codes.Length; ++j)
				{
					//check if linear
					if (codes[j].Address - codes[j - 1].Address != dAddr || codes[j].Value - codes[j - 1].Value != dValue)
					{
						break;
					}
					else
					{
						++n;
					}
				}

				// A run longer than 255, or with a step over 255, cannot fit the one-byte fields
				// of the header, so it is left uncompressed.
				if (dAddr < 0 || n > 255 || dAddr > 255)
				{
					n = 0;
					dAddr = 0;
				}
				

				// Runs of two codes stay plain because a header plus one code saves nothing. For
				// example, n=4 with step 2 gives header 0x50000402.
				if (n > 2)
				{
					GamesharkCode compr = new GamesharkCode();
					compr.Address = 0x50000000;
					compr.Address |= (n & 0xFF) << 8;
					compr.Address |= (dAddr & 0xFF);
					compr.Value = dValue;
					output.Add(compr);
					// The run's other codes are skipped because Expand rebuilds them from the
					// header and the first code.
					NumExpansion = (int)n - 1;        // `++i` will make up for the 1
				}

				output.Add(codes[i]);

				//Skip over expanded entries, saving cycles
				i += NumExpansion;
			}
			return output;
		}

		/// <summary>
		/// Optimizes an array of `GamesharkCode` to minimize memory footprint. This will not garrentee it actually fits on the disk.
		/// Special version that considers optimizaing both dimensions. Still small flaws.
		/// </summary>
		/// <param name="codes">The codes being optimized.</param>
		/// <returns>The optimized list of codes.</returns>
		public static List<GamesharkCode> OptimizeBoth(GamesharkCode[] codes)
		{
			//First Pass: Optimize linear vertical
			int i;

			List<GamesharkCode> output = new List<GamesharkCode>();
			List<GamesharkCode> hl_output = new List<GamesharkCode>();

			//Recieved codes are not sorted, and so need sorting.
			Array.Sort<GamesharkCode>(codes);

			//Find every compressable instruction.
			for (i = 0; i < codes.Length; i+= 0)
			{
				// The first pass compresses runs where both address and value step evenly. Codes
				// left over go on to a second pass.
				int NumExpansion = 0;
				//Optimize linear-vertical
				//Do not check for last element because of loop condition
				if (i + 1 != codes.Length)
				{
					uint n = 1;
					uint dAddr = codes[i + 1].Address - codes[i].Address;
					uint dValue = codes[i + 1].Value - codes[i].Value;
					for (int j = i + 1; j < codes.Length; ++j)
					{
						//check if linear
						if (codes[j].Address - codes[j - 1].Address != dAddr || codes[j].Value - codes[j - 1].Value != dValue)
						{
							break;
						}
						else
						{
							++n;
						}
					}

					if (dAddr < 0 || n > 255 || dAddr > 255)
					{
						n = 0;
						dAddr = 0;
					}
					if (n > 2)
					{
						GamesharkCode compr = new GamesharkCode();
						compr.Address = 0x50000000;
						compr.Address |= (n & 0xFF) << 8;
						compr.Address |= (dAddr & 0xFF);
						compr.Value = dValue;
						output.Add(compr);
						output.Add(codes[i]);
						NumExpansion = (int)n - 1;
						// i moves past all n codes of the run, since the loop header never
						// advances i.
						i += NumExpansion + 1;		// skip the whole expanded run
						continue;
					}
				}
				// if not skipped, add to list
				hl_output.Add(codes[i]);
				i++;
			}

			GamesharkCode[] hl_input = hl_output.ToArray();

			//Optimize linear-horizontal, new algorithm
			Array.Sort<GamesharkCode>(hl_input, delegate(GamesharkCode a, GamesharkCode b)
			{
				int d = a.Value.CompareTo(b.Value);
				if (d == 0)
				{
					return a.Address.CompareTo(b.Address);
				}
				return d;
			});

			for (i = 0; i < hl_input.Length; i+= 0)
			{
				int NumExpansion = 0;
				//Optimize linear-horizontal
				//Do not check for last element because of loop condition
				if (i + 1 != hl_input.Length)
				{
					uint n = 1;
					uint dAddr = hl_input[i + 1].Address - hl_input[i].Address;
					for (int j = i + 1; j < hl_input.Length; ++j)
					{
						//check if linear
						if (hl_input[j].Address - hl_input[j - 1].Address != dAddr || hl_input[j].Value != hl_input[j - 1].Value)
						{
							break;
						}
						else
						{
							++n;
						}
					}

					if (dAddr < 0 || n > 255 || dAddr > 255)
					{
						n = 0;
						dAddr = 0;
					}
					if (n > 2)
					{
						GamesharkCode compr = new GamesharkCode();
						compr.Address = 0x50000000;
						compr.Address |= (n & 0xFF) << 8;
						compr.Address |= (dAddr & 0xFF);
						// A value step of 0 is used because every code in this run has the same
						// value.
						compr.Value = 0;
						output.Add(compr);
						output.Add(hl_input[i]);
						NumExpansion = (int)n - 1;
						i += NumExpansion + 1;		// skip the whole expanded run
						continue;
					}
				}
				// if not skipped, add to list
				output.Add(hl_input[i]);
				++i;
			}
			return output;
		}

		/// <summary>
		/// Expands an array of `GamesharkCode`, to an actual representation of memory. This is required to read codes in GameShark format.
		/// </summary>
		/// <param name="codes">The codes being expanded.</param>
		/// <returns>The expanded version of `codes`.</returns>
		public static List<GamesharkCode> Expand(GamesharkCode[] codes)
		{
			uint n = 0, d = 0;
			int v = 0;

			List<GamesharkCode> buffer = new List<GamesharkCode>();

			//Find every compressable instruction.
			foreach (GamesharkCode item in codes)
			{
				//Find an expander code.
				if (item.Address >> 24 == 0x50)
				{
					// A header only sets the state for the next code. It adds nothing to the
					// output itself.
					n = (item.Address >> 8) & 0xFF;
					d = (item.Address & 0xFF);
					// Casting to short sign-extends the value step, so 0xFFFE becomes -2.
					v = (short)item.Value;
					continue;
				}
				// With no pending header, the code is copied as is.
				if (n == 0)
				{
					buffer.Add(item);
					continue;
				}

				for (uint i = 0; i < n; ++i)
				{
					GamesharkCode c = new GamesharkCode();
					// c starts at address 0, so this sets the address to the start plus d times i.
					// For example, start 0x80100000 with d=2 gives 0x80100000, 0x80100002,
					// 0x80100004.
					c.Address += item.Address + (d * i);
					// Casting to ushort wraps the value into 16 bits. For example, 0x0001 with
					// step -2 gives 0x0001, 0xFFFF, 0xFFFD.
					c.Value = (ushort)((int)item.Value + (v * i));
					buffer.Add(c);
				}
				// A header applies to exactly one following code. A header at the end of the array
				// expands to nothing.
				n = 0;
			}
			return buffer;
		}

		/// <summary>
		/// Constructs a new instance of a GamesharkCode, using no parameters. Primarily used for expansion and compression of cheat codes.
		/// </summary>
		public GamesharkCode()
		{
			
		}

		/// <summary>
		/// Constructs a new instance of a GamesharkCode, with an address and value.
		/// </summary>
		public GamesharkCode(uint address, uint value)
		{
			Address = address;
			Value = value;
		}

		/// <summary>
		/// Constructs a new instance of a GamesharkCode, with a specific line. This is used to parse emulator cheat formats.
		/// </summary>
		public GamesharkCode(string line)
		{
			// Expected layout is "AAAAAAAA VVVV". The character at index 8 is skipped. Shorter
			// lines throw ArgumentOutOfRangeException, and non-hex digits throw FormatException.
			Address = Convert.ToUInt32(line.Substring(0, 8), 16);
			Value = Convert.ToUInt16(line.Substring(9, 4), 16);
		}

		/// <summary>
		/// Casts a string to a `GamesharkCode`.
		/// </summary>
		/// <param name="line">The line to cast.</param>
		/// <returns>The result of the cast.</returns>
		public static implicit operator GamesharkCode(String line)
		{
			// The conversion throws in the same cases as the string constructor.
			return new GamesharkCode(line);
		}
	}
}

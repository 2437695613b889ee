/*
 * Models register values for tracing. The base register holds a 64-bit value, a number and a
 * display name, and the logged form adds a link to another logged value plus fields for an
 * instruction, its id, state, use mode and addresses. General-purpose registers use the logged
 * form unchanged. Coprocessor 0 registers narrow the value to 32 bits, and floating-point
 * registers read the same 64 bits as a double or the low 32 bits as a float.
 */
using System;
using System.Text;

using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Tracer
{
	public class Reg
	{
		private string _name;
		private int _idx;
		private UInt64 _value;
		
		public UInt64 Value { get { return _value; } set { _value = value; } }
		public int Number { get { return _idx; } set { _idx = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		
		/// <summary>
		/// Only string.Empty is tested, so ("", 5) is named $5, while a null name stays null.
		/// </summary>
		public Reg(string name, int num)
		{
			if (name == string.Empty)
				Name = string.Format("${0}", num);
			else
				Name = name;
			
			Number = num;
		}
	}
	
	public class RegLogged : Reg
	{
		public RegLogged(string name, int num, RegisterState state)
			:base(name, num)
		{
			State = state;
		}
		
		/// <summary>
		/// Previous starts null; linking values through it is left to callers.
		/// </summary>
		private RegLogged prev = null;
		private UInt32 where;
		private Instruction insn = null;
		private InsnID insn_id = InsnID.Undefined;
		private RegisterState state = RegisterState.Undefined;
		private RegUse mode = RegUse.Undefined;
		private UInt32 pc;
		
		public RegLogged Previous { get { return prev; } set { prev = value; } }
		public UInt32 Where { get { return where; } set { where = value; } }
		public Instruction Instruction { get { return insn; } set { insn = value; } }
		public InsnID InstructionID { get { return insn_id; } set { insn_id = value; } }
		public RegisterState State { get { return state; } set { state = value; } }
		public RegUse UseMode { get { return mode; } set { mode = value; } }
		public UInt32 PC { get { return pc; } set { pc = value; } }
	}
	
	public class RegGPR : RegLogged
	{
		public RegGPR(string name, int num)
			:base(name, num, RegisterState.Undefined)
		{
			
		}
		
		public RegGPR(string name, int num, RegisterState state)
			:base(name, num, state)
		{
			
		}
	}
	
	public class RegCOP0 : Reg
	{
		/// <summary>
		/// Hides the base Value behind a 32-bit view. Writes through it always leave the upper 32
		/// bits of the stored field at zero.
		/// </summary>
		public UInt32 Value { get { return (UInt32)base.Value; } set { base.Value = (UInt64)(value & 0xFFFFFFFF); } }
		
		public RegCOP0(string name, int num)
			:base(name, num)
		{
			
		}
	}
	
	public class RegFPR : RegLogged
	{
		// Interpret 64-bit field as a double.
		public double Double
		{
			get
			{
				// The byte round-trip reinterprets the bits instead of converting them, so 1.0 is
				// stored as 0x3FF0000000000000.
				byte[] bytes = BitConverter.GetBytes(base.Value);
				return BitConverter.ToDouble(bytes, 0);
			}
			
			set
			{
				byte[] bytes = BitConverter.GetBytes(value);
				base.Value = BitConverter.ToUInt64(bytes, 0);
			}
		}
		
		// Interpret Value as single.
		public double Value { get { return Single; } set { Single = value; } }
		
		/// <summary>
		/// The Value property above routes here. Reads use only the low 32 bits, and a write
		/// replaces the whole field, so storing 1.0 leaves 0x000000003F800000.
		/// </summary>
		public double Single
		{
			get
			{
				byte[] bytes = BitConverter.GetBytes((uint)base.Value);
				
				return BitConverter.ToSingle(bytes, 0);
			}
			
			set
			{
				byte[] bytes = BitConverter.GetBytes((float)value);
				base.Value = BitConverter.ToUInt32(bytes, 0);
			}
		}
		
		/// <summary>
		/// The raw views skip any interpretation. Writing RawValue32 zeroes the upper half.
		/// </summary>
		public ulong RawValue64 { get { return base.Value; } set { base.Value = value; } }
		public uint  RawValue32 { get { return (uint)base.Value; } set { base.Value = value; } }
		
		public RegFPR(string name, int num, RegisterState state)
			:base(name, num, state)
		{
			
		}
		
		public RegFPR(string name, int num)
			:base(name, num, RegisterState.Undefined)
		{
			
		}
	}
}

using System;
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Tracer
{
	/// <summary>
	/// This is a named, numbered register with a 64-bit value. RegLogged adds usage tracking on top
	/// of it.
	/// </summary>
	public class Reg
	{
		/// <summary>
		/// Register name.
		/// </summary>
		private string _name;
		/// <summary>
		/// Register number.
		/// </summary>
		private int _idx;
		/// <summary>
		/// Register value.
		/// </summary>
		private ulong _value;
		/// <summary>
		/// Gets or sets the register value.
		/// </summary>
		public ulong Value
		{
			get { return this._value; }
			set { this._value = value; }
		}
		/// <summary>
		/// Gets or sets the register number.
		/// </summary>
		public int Number
		{
			get { return this._idx; }
			set { this._idx = value; }
		}
		/// <summary>
		/// Gets or sets the name of the register.
		/// </summary>
		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		/// <summary>
		/// Create a new register. An empty name is replaced by the register number.
		/// </summary>
		/// <param name="name">Name of the register.</param>
		/// <param name="num">The register number.</param>
		public Reg(string name, int num)
		{
			// Only an empty name is replaced. A null name is kept as null.
			if (name == "")
			{
				// The number becomes the name. For example, register 5 gets the name "$5".
				this.Name = String.Format("${0}", num);
			}
			else
			{
				this.Name = name;
			}
			this.Number = num;
		}
	}
	/// <summary>
	/// A readable and writable register.
	/// </summary>
	public class RegLogged :
		Reg
	{
		/// <summary>
		/// The previously assigned register.
		/// </summary>
		private RegLogged prev;
		/// <summary>
		/// Instruction calling the register.
		/// </summary>
		private uint @where;
		/// <summary>
		/// The previous instruction caller.
		/// </summary>
		private Instruction insn;
		/// <summary>
		/// Contains what the register means.
		/// </summary>
		private RegisterState state;
		/// <summary>
		/// The way the register was modified last.
		/// </summary>
		private RegUse mode;
		/// <summary>
		/// The Program Counter where the register was called last.
		/// </summary>
		private uint pc;
		/// <summary>
		/// Instruction name that last called this register.
		/// </summary>
		private InsnID insn_id = InsnID.Undefined;

		/// <summary>
		/// Gets or sets the last assigned register.
		/// </summary>
		public RegLogged Previous
		{
			// This links to another RegLogged instance. The link is only stored here and never set
			// or followed by this class.
			get { return this.prev; }
			set { this.prev = value; }
		}
		/// <summary>
		/// Gets or sets the location where the register call was called from.
		/// </summary>
		public uint Where
		{
			get { return this.@where; }
			set { this.@where = value; }
		}
		/// <summary>
		/// Gets or sets the instruction that used the register.
		/// </summary>
		public Instruction Instruction
		{
			get { return this.insn; }
			set { this.insn = value; }
		}
		/// <summary>
		/// Gets or sets the instruction ID of the instruction that modified the register.
		/// </summary>
		public InsnID InstructionID
		{
			get { return this.insn_id; }
			set { this.insn_id = value; }
		}
		/// <summary>
		/// Instruction that contains contextual information about the register.
		/// </summary>
		public RegisterState State
		{
			get { return this.state; }
			set { this.state = value; }
		}
		/// <summary>
		/// Gets or sets the mkrthod of modifying the register.
		/// </summary>
		public RegUse UseMode
		{
			get { return this.mode; }
			set { this.mode = value; }
		}
		/// <summary>
		/// Gets or sets the register calling location.
		/// </summary>
		public uint PC
		{
			get { return this.pc; }
			set { this.pc = value; }
		}
		/// <summary>
		/// Construct an instance of `RegLogged`.
		/// </summary>
		/// <param name="name">Name of this register.</param>
		/// <param name="num">Numerical identifier of this register.</param>
		/// <param name="state">What the register means.</param>
		public RegLogged(string name, int num, RegisterState state)
			: base(name, num)
		{
			// Every other tracking field keeps its default until set. InstructionID starts as
			// InsnID.Undefined.
			this.State = state;
		}
	}
	/// <summary>
	/// A general purpose register that is loggable.
	/// </summary>
	public class RegGPR :
		RegLogged
	{
		/// <summary>
		/// Constructs an new `RegGPR` instance.
		/// </summary>
		/// <param name="name">Name of this register.</param>
		/// <param name="num">Numerical identifier of this register.</param>
		public RegGPR(string name, int num)
			: base(name, num, RegisterState.Undefined)
		{
			// do nothing
		}
		/// <summary>
		/// Constructs an new `RegGPR` instance.
		/// </summary>
		/// <param name="name">Name of this register.</param>
		/// <param name="num">Numerical identifier of this register.</param>
		/// <param name="state">What the register means.</param>
		public RegGPR(string name, int num, RegisterState state)
			: base(name, num, state)
		{
			// do nothing
		}
	}
}

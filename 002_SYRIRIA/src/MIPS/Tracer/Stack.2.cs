/*
 * Records a function's stack frame. StackRequest takes the first stack adjustment as the frame
 * size and a later one as the amount given back. NoteWriteRA keeps the offset where the return
 * address was stored, and NoteWriteReg logs where preserved registers were saved. The other note
 * methods do nothing.
 */
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Tracer
{
	public class Stack
	{
		public class Saved
		{
			private int offset;
			public int Offset {
				get {
					return offset;
				}
				set {
					offset = value;
				}
			}
			
			private string name;
			public string Name {
				get {
					return name;
				}
				set {
					name = value;
				}
			}
			
			public Saved (int offset, string name)
			{
				this.offset = offset;
				this.name = name;
			}
		}
		
		private int _size;
		public int Size {
			get {
				return _size;
			}
			set {
				_size = value;
			}
		}
		
		private int _taken;
		public int Requested {
			get {
				return _taken;
			}
			set {
				_taken = value;
			}
		}
		
		private int _returned;
		public int Returned {
			get {
				return _returned;
			}
			set {
				_returned = value;
			}
		}
		
		/// <summary>
		/// Nine slots: $s0 to $s7 go in slots 0 to 7 and $s8 in slot 8; GetSaved hands out this
		/// array itself, so later notes show through.
		/// </summary>
		private Stack.Saved[] _regs_saved = new Stack.Saved[9];
		public Stack.Saved[] GetSaved()
		{
			return _regs_saved;
		}
		
		private int _ra_offset;
		public int RaOffset {
			get {
				return _ra_offset;
			}
		}
		
		public void StackRequest(int amount, uint pc, Instruction insn)
		{
			// A zero size means no frame yet: -32 sets Size and Requested to 32, a later +32 sets
			// Returned to 32, and a second negative amount throws.
			if (this._size == 0)
			{
				if (amount < 0)
				{
					this._size = -amount;
					this._taken = -amount;
				}
				else
					throw new ABIException("Returning stack before pulling it.");
			}
			else
			{
				if (amount >= 0)
					_returned = amount;
				else
					throw new ABIException("Pulling stack twice.");
			}
		}
		
		public void StackUse(int offset, uint pc, Instruction insn)
		{
		}
		
		public void NoteWriteRA(int offset, uint pc, Instruction insn)
		{
			_ra_offset = offset;
		}
		
		public void NoteReadRA(int offset, uint pc, Instruction insn)
		{
		}
		
		public void NoteWriteReg(int offset, int reg, TraceHead head)
		{
			if (reg >= 16 && reg <= 23)
			{
				// Only registers still in the MustBePreserved state are recorded, and a later save
				// of the same register overwrites its slot.
				if (head.Regs.gpr[reg].State == RegisterState.MustBePreserved)
					_regs_saved[reg-16] = new Saved(offset, "$s"+(reg-16));
			}
			else if (reg == 30 && head.Regs.gpr[reg].State == RegisterState.MustBePreserved)
				_regs_saved[8] = new Saved(offset, "$s8");
		}
	}
}

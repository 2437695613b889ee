using System.Collections.Generic;

namespace SYRIRIA.MIPS.Tracer
{
	/// <summary>
	/// A function found by the tracer: where it starts and ends, what it calls and branches to,
	/// where it returns, and its stack frame.
	/// </summary>
	public class Function
	{
		private uint start;
		private uint end;
		private uint max_address;
		private List<uint> sub_calls = new List<uint>();
		private List<uint> branch_targets = new List<uint>();
		private List<uint> return_addresses = new List<uint>();
		private Stack stack = new Stack();
		
		public Function()
		{
		}
		
		public Function(uint start)
		{
			this.start = start;
		}
		
		public uint AddressStart { get { return start; } set { start = value; } }
		/// <summary>
		/// The PC where the trace head stopped, set by Finalize.
		/// </summary>
		public uint AddressEnd { get { return end; } }
		/// <summary>
		/// The furthest address a branch or jump is known to reach; a lower value never replaces
		/// a higher one.
		/// </summary>
		public uint MaxAddress
		{
			get { return max_address; }
			set { if(value > max_address) max_address = value; }
		}
		public List<uint> SubCalls { get { return sub_calls; } }
		public List<uint> BranchTargets { get { return branch_targets; } }
		public List<uint> ReturnAddresses { get { return return_addresses; } }
		public Stack Stack { get { return stack; } }
		
		public void AddSubCall(uint target) { sub_calls.Add(target); }
		public void AddBranchTarget(uint target) { branch_targets.Add(target); }
		public void AddReturnAddress(uint pc) { return_addresses.Add(pc); }
		
		public void Finalize(uint pc)
		{
			end = pc;
		}
	}
}

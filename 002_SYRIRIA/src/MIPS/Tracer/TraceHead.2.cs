using System;

using SYRIRIA.MIPS.ISA;
using SYRIRIA.Elf;
using SYRIRIA.MIPS.Tracer;

namespace SYRIRIA.MIPS.Tracer
{
	/// <summary>
	/// Describes tracer state
	/// </summary>
	public class TraceHead
	{		
		// References to the owner and tracer
		private Tracer parent;
		
		/// <summary>
		/// The currently selected tracer
		/// </summary>
		public Tracer Tracer
		{
			get{ return parent; }
		}
		
		/// <summary>
		/// A container for information about
		/// the head's origin
		/// </summary>
		private uint entry_point;
		public uint EntryPoint
		{
			get{ return entry_point; }
			set{ entry_point = value; }
		}

		private Function func;
		
		/// <summary>
		/// The currently selected function
		/// </summary>
		public Function Function
		{
			get{ return func; }
			set{ func = value; }
		}

		private Registers regs;
		
		/// <summary>
		/// The tracer's valid registers
		/// </summary>
		public Registers Regs
		{
			get{ return regs; }
			set{ regs = value; }
		}
		
		private bool in_delay;
		
		/// <summary>
		/// Whether the head is currently executing a delay slot
		/// </summary>
		public bool InDelaySlot
		{
			get{ return in_delay; }
			set{ in_delay = value; }
		}

		// Current PC value
		public uint PC
		{
			get{ return regs.pc; }	
			set{ regs.pc = value; }
		}
		
		public uint PcSegment
		{
			get {return PC & 0xF0000000;}
		}
		
		private Instruction insn;
		/// <summary>
		/// Instruction we're currently on
		/// </summary>
		public Instruction Instruction{
			get{ return insn; }
			set{ insn = value; }
		}
		
		/// <summary>
		/// The current branch target address
		/// </summary>
		public uint CurBranchTarget
		{
			get{ 
				return (uint)(PC+insn.BranchOffset);
			}
		}
		
		//////////////////////////////////////////////////////
		///   Csection compilation and checking methods
		//////////////////////////////////////////////////////
		
		public bool BranchPrerequisite()
		{
			// The target is read before the delay slot replaces the current instruction.
			uint target = CurBranchTarget;
			
			// The delay slot runs before the branch is noted, as on the hardware.
			if(!ProcessDelaySlot())
			{
				return false;
			}
			
			// Raises the function's upper bound to the branch target, so the trace keeps going
			// past the branch.
			Function.MaxAddress = target;
			
			return true;
		}
		
		
		public void NoteFunctionCall(uint target)
		{
			// Calls outside the traced region are rejected before any symbol or relocation is
			// added.
			if (!parent.IsReferenceCandidate(target))
				throw new InvalidCodeException("Memory reference to invalid location.",PC);
			
				Function.AddSubCall( target );	
				
				Symbol sym = Tracer.AddFunctionSymbol(target);
				Relocation relo = new Relocation(ABI.Relocations.R_MIPS_26,PC,sym.Name);
				Tracer.AddRelocation(relo,sym);
		}
		
		public void NoteJump(uint target)
		{
			if (!parent.IsReferenceCandidate(target))
				throw new InvalidCodeException(
					String.Format("Jump target to invalid location `0x{0:X8}`.",
					target
				),PC);
			
			
			Function.AddBranchTarget( target );
			
			Symbol sym = Tracer.AddBranchSymbol(target);
			Relocation relo = new Relocation(ABI.Relocations.R_MIPS_26,PC,sym.Name);
			Tracer.AddRelocation(relo,sym);
		}
		
		public void NoteBranchTarget(uint target)
		{
			// Backward branches before the function start mean the trace went wrong, so they stop
			// it.
			if(target < Function.AddressStart)
			{
				throw new InvalidCodeException("Branch destination lies before current funciton. Error in tracer.");
			}
			
			{
				Function.AddBranchTarget(target);
				Tracer.AddBranchSymbol(target);
			}
		}
		
		public void NoteMemoryReference(uint target)
		{
			// Add to the tracer
			Tracer.AddReferenceSymbol(target);
		}
		
		public void NoteStore(uint desination)
		{
		}
		
		public void NoteRead(uint desination)
		{
		}

		/// <summary>
		/// Note a MemOp
		/// </summary>
		public void NoteMemOp(int @base, short offset)
		{
			RegisterState state = Regs.gpr[@base].State;
		}

		/// <summary>
		/// Move the tracer's state to a specific PC.
		/// </summary>
		/// <param name="newpc">
		/// The new System.UInt32 for the PC.
		/// </param>
		public void MovePC(uint newpc)
		{
			// Set 4 bytes short because the run loop advances the PC after each instruction.
			PC = newpc - 4;
		}

		/// <summary>
		/// Moves the tracer's state forward by the specified [in bytes].
		/// </summary>
		/// <param name="bytes">
		/// The number of bytes to advance.
		/// </param>
		public void AdvancePC(uint bytes)
		{
			// Seeking past EndPoint throws instead of reading beyond the section.
			if((Regs.pc + bytes) > parent.EndPoint)
			{
				throw new ArgumentException("Attempted PC seek is beyond .text bound.");	
			}
			
				Regs.pc += bytes;
		}

		/// <summary>
		/// Moves the tracer's state forward by 4 bytes
		/// </summary>
		public void AdvancePC()
		{
			AdvancePC(4);
		}

		/// <summary>
		/// Rewinds the tracer's state backwards by a specificed number of bytes
		/// </summary>
		/// <param name="bytes">
		/// The number of bytes to retard.
		/// </param>
		public void RewindPC(uint bytes)
		{
			// A PC before the entry point cannot belong to this trace.
			if((Regs.pc - bytes) < parent.EntryPoint)
			{
				throw new ArgumentException("Attempted PC seek points prior to entry point.");	
			}
			
			Regs.pc -= bytes;
		}
		
		/// <summary>
		/// Rewinds the register by 4 bytes
		/// </summary>
		public void RewindPC()
		{
			RewindPC(4);
		}


		/// <summary>
		/// Forwards the head's state to the next op, and excutes it.
		/// </summary>
		/// <returns>True to contine, false to terminate</returns>
		public bool ProcessNextInstruction()
		{
			bool retn;
			uint word = parent.ReadInsnWordAt(Regs.pc);
			Instruction i = new Instruction(word);
			
			insn = i;
			
			retn = parent.DoOp(this,i);
			AdvancePC();
			
			return retn;
		}
		
		/// <summary>
		/// Advances the tracer's state by one, returns it to previous, and executes the op.
		/// </summary>
		/// <returns>True to continue tracing, false to terminate</returns>
		public bool ProcessDelaySlot()
		{
			// At or past the end of the text section the delay slot is skipped and tracing
			// continues.
			if(PC >= (parent.EntryPoint+parent.GetTextSize()))
			{
				return true;
			}
			
			// A branch inside a delay slot is an ABI error.
			this.CheckDelaySlot();		

			AdvancePC();
			Instruction deltaop = new Instruction( parent.ReadInsnWordAt(Regs.pc) );
			insn = deltaop;
			
			this.InDelaySlot = true;
			bool retn = parent.DoOp(this,deltaop);
			this.InDelaySlot = false;
			
			// Goes back to the branch so its own handling and the loop's advance land past the
			// slot.
			RewindPC();
			
			return retn;
		}
		
		public void CheckDelaySlot()
		{
			if(InDelaySlot)
			{
				throw new ABIException("Branch or jump instruction in delay slot.");
			}
		}
		
		/// <summary>
		/// Runs the tracer
		/// </summary>
		public void Run()
		{
			bool cont = true;
			
			while(cont)
			{
				Instruction op;
				
				try
				{
					if(PC >= (this.Tracer.GetTextSize() + this.Tracer.EntryPoint))
					{
						break;
					}
					
					op = new Instruction( this.Tracer.ReadInsnWordAt(PC) );
					
					insn = op;
					
					cont = Tracer.DoOp(this,op);
				}
				catch(Exception err)
				{
					// Errors are rethrown with the failing PC prefixed, keeping their exception
					// type for the two known kinds.
					if(err is InvalidCodeException)
						throw new InvalidCodeException(String.Format("0x{0:X8}: {1}",PC,err.Message));
					else if(err is ABIException)
						throw new ABIException(String.Format("0x{0:X8}: {1}",PC,err.Message));
					else
					{
						Exception e = new Exception(String.Format("0x{0:X8}: {1}",PC,err.Message));
						
						throw e;	
					}
				}
				
				AdvancePC();
			}
		}
		
		
		public TraceHead(Tracer owner, uint ep)
		{
			regs = new Registers(this);
			
			// Every register starts with the entry point as its last PC, so history walks end
			// there.
			foreach(RegGPR g in regs.gpr)
			{
				g.PC = ep;
			}
			
			foreach(RegFPR r in regs.fpr)
			{
				r.PC = ep;
			}
			
			parent = owner;
			entry_point = ep;
			PC = ep;

			func = new Function(ep);
		}
	}
}

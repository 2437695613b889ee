/*
 * Walks machine code from one entry point for the owning Tracer, holding its own register set, the
 * function being built and the current instruction. Run reads the word at the PC, hands it to the
 * Tracer's DoOp and steps four bytes. It loops while DoOp returns true and stops at the end of
 * text. Handlers called from DoOp report calls, jumps, branch targets and references through the
 * Note methods, which grow the Function and add symbols and relocations to the Tracer. Branch
 * handlers call BranchPrerequisite so the delay slot runs before the branch is recorded.
 */
using System;
using SYRIRIA.MIPS.ISA;
using SYRIRIA.Elf;

namespace SYRIRIA.MIPS.Tracer
{
    public class TraceHead
    {
        private Tracer parent;
        private uint entry_point;
        private Function func;
        private MIPS.Registers.Registers regs = null;        

        private MIPS.ISA.Instruction insn = null;       

        /// <summary>
        /// True only while ProcessDelaySlot dispatches the slot instruction, so CheckDelaySlot can
        /// reject a branch or jump found inside a delay slot.
        /// </summary>
        private bool in_delay = false;

        

        #region PROPERTIES
        public uint EntryPoint
        {
            get { return entry_point; }
            set { entry_point = value; }
        }

        public Function Function
        {
            get { return func; }
            set { func = value; }
        }

        public Registers.Registers Regs
        {
            get { return regs;}
            set { regs = value; } 
        }

        public Tracer Tracer
        {
            get { return parent; }
        }

        public bool InDelaySlot
        {
            get { return in_delay; }
            set { in_delay = value; }
        }

        public uint PC
        {
            get { return regs.pc; }
            set { regs.pc = value; }
        }

        /// <summary>
        /// Top four bits of the PC; for example PC 0x80012340 gives 0x80000000.
        /// </summary>
        public uint PcSegment
        {
            get { return this.PC & 0xf0000000; }
        }

        public Instruction Instruction
        {
            get { return insn; }
            set { insn = value; }
        }

        /// <summary>
        /// Sum of the PC and the BranchOffset of whatever Instruction is current at the time of the
        /// call.
        /// </summary>
        public uint CurBranchTarget
        {
            get { return (uint)(this.PC + insn.BranchOffset); }
        }
        #endregion

        #region METHODS
		/// <summary>
		/// Reads CurBranchTarget, then runs the delay slot, which replaces the current instruction.
		/// If that DoOp result is false, nothing is recorded and false is passed up; otherwise the
		/// function's MaxAddress is set from the target read before.
		/// </summary>
		public bool BranchPrerequisite()
		{
			uint target = this.CurBranchTarget;
			if (!ProcessDelaySlot()) return false;
			this.Function.MaxAddress = target;
			return true;
		}

		/// <summary>
		/// Rejects targets the Tracer does not accept as references, reporting the calling PC. It
		/// then records the call, gets a function symbol for the target and adds a relocation at
		/// the calling instruction's PC that names that symbol.
		/// </summary>
		public void NoteFunctionCall(uint target)
		{
			if (!parent.IsReferenceCandidate(target))
			{
				throw new InvalidCodeException("Memory reference to invalid location.", this.PC);
			}

			this.Function.AddSubCall(target);
            Symbol targetsym = this.Tracer.AddFunctionSymbol(target);

            Relocation rel = new Relocation(4, this.PC, targetsym.Name); 
            this.Tracer.AddRelocation(rel, targetsym);

		}

		/// <summary>
		/// Same steps as NoteFunctionCall, but the target is kept as a branch target of the current
		/// function and gets a branch symbol.
		/// </summary>
		public void NoteJump(uint target)
		{
			if (!parent.IsReferenceCandidate(target))
			{
				throw new InvalidCodeException(String.Format("Jump target to invalid location `0x{0:X8}`.", target), this.PC);
			}

			this.Function.AddBranchTarget(target);
            Symbol branchsym = this.Tracer.AddBranchSymbol(target);
                        
                       
            Relocation rel = new Relocation(4, this.PC, branchsym.Name); 
            this.Tracer.AddRelocation(rel, branchsym);
		}

		/// <summary>
		/// Unlike NoteJump, there is no IsReferenceCandidate check and no relocation; only the
		/// lower bound against the function start is enforced.
		/// </summary>
		public void NoteBranchTarget(uint target)
		{
			/* This can happen in a function and on a per-function basis, but can't 
			 * happen at the end scope. hence it is somewhat invalid code */
			if (target < this.Function.AddressStart)
			{
				throw new SYRIRIA.MIPS.Tracer.InvalidCodeException("Branch destination lies before current funciton. Error in tracer.");
			}
			
			this.Function.AddBranchTarget(target);
                       
            this.Tracer.AddBranchSymbol(target);
		}

		public void NoteMemoryReference(uint target)
		{
            this.Tracer.AddReferenceSymbol(target);
		}
        
        public void NoteStore(uint desination)
        {
        }

        public void NoteRead(uint desination)
        {
        }

        public void NoteMemOp(int @base, short offset)
        {
            SYRIRIA.MIPS.Registers.RegGPR dest = this.Regs.gpr[@base];
            switch (dest.State)
            {
                case SYRIRIA.MIPS.Registers.PointerState.InitialCode:
                case SYRIRIA.MIPS.Registers.PointerState.CurrentFunction:
                    break;


            }
        }

        /// <summary>
        /// Stores one word less than the target because Run and ProcessNextInstruction always
        /// advance by four after DoOp. MovePC(0x80001000) leaves 0x80000FFC, so the next step
        /// executes 0x80001000.
        /// </summary>
        public void MovePC(uint newpc)
        {
            this.PC = newpc - 4;
        }

        /// <summary>
        /// The bound is checked before the PC changes, so a failed seek leaves the PC where it was.
        /// </summary>
        public void AdvancePC(uint bytes)
        {
            if (this.Regs.pc + bytes > parent.EndPoint) throw new System.ArgumentException("Attempted PC seek is beyond .text bound.");
            this.Regs.pc += bytes;
        }

        public void AdvancePC()
        {
            this.AdvancePC(4);
        }

        /// <summary>
        /// The lower bound is the Tracer's EntryPoint, not this head's own entry point.
        /// </summary>
        public void RewindPC(uint bytes)
        {
            if (this.Regs.pc - bytes < parent.EntryPoint) throw new System.ArgumentException("Attempted PC seek points prior to entry point.");
            this.Regs.pc -= bytes;
        }

        public void RewindPC()
        {
            this.RewindPC(4);
        }

        /// <summary>
        /// Single-step form of Run: decode, dispatch and advance, returning DoOp's result without
        /// the end-of-text check or message wrapping.
        /// </summary>
        public bool ProcessNextInstruction()
        {
            bool terminate;

            uint word = parent.ReadInsnWordAt(this.Regs.pc);
            Instruction insn = new Instruction(word);
            this.insn = insn;

            terminate = parent.DoOp(this, insn);
            this.AdvancePC();


            return terminate;
        }

        /// <summary>
        /// If the PC is already at or past the end of text, there is no slot to run and true is
        /// returned. Otherwise it steps onto the slot and dispatches it with InDelaySlot set. It
        /// then rewinds, so the PC is back on the branch while Instruction still holds the slot
        /// instruction.
        /// </summary>
        public bool ProcessDelaySlot()
        {
            if (this.PC >= this.Tracer.EntryPoint + this.Tracer.GetTextSize())
            {
                return true;
            }

            this.CheckDelaySlot();            
            this.AdvancePC();

            Instruction delay = new Instruction(parent.ReadInsnWordAt(this.Regs.pc));
            this.insn = delay;
            
            bool t = false;
            this.InDelaySlot = true;
            t = parent.DoOp(this, delay);
            this.InDelaySlot = false;
            this.RewindPC();

            return t;

        }

        public void CheckDelaySlot()
        {
            if (this.InDelaySlot)
            {
                throw new ABIException("Branch or jump instruction in delay slot.");
            }
        }
        
        /// <summary>
        /// Errors from decoding or DoOp are rethrown with the failing PC prefixed in hex.
        /// InvalidCodeException and ABIException keep their types, and anything else becomes a
        /// plain Exception. The AdvancePC after the try lies outside it, so a seek past EndPoint
        /// surfaces as an unwrapped ArgumentException.
        /// </summary>
        public void Run()
        {
            bool t = true;
            do
            {
                try
                {
                    // With entry 0x80000000 and 0x1000 bytes of text, the loop stops once the PC
                    // reaches 0x80001000.
                    if (this.PC >= (Tracer.GetTextSize() + Tracer.EntryPoint))
                    {
                        break;
                    }

                    Instruction insn = new Instruction(Tracer.ReadInsnWordAt(this.PC));
                    this.insn = insn;
                    t = this.Tracer.DoOp(this, insn);
                }
                catch (Exception ex)
                {
                    if (ex is SYRIRIA.MIPS.Tracer.InvalidCodeException)
                    {
                        throw new InvalidCodeException(String.Format("0x{0:X8}: {1}", this.PC, ex.Message));
                    }
                    else if (ex is SYRIRIA.MIPS.Tracer.ABIException)
                    {
                        throw new SYRIRIA.MIPS.Tracer.ABIException(String.Format("0x{0:X8}: {1}", this.PC, ex.Message));
                    }
                    else
                    {

                        throw new System.Exception(String.Format("0x{0:X8}: {1}", this.PC, ex.Message));
                    }
                }
                this.AdvancePC();

            } while (t);
           
        }
        #endregion

		/// <summary>
		/// Registers are created before the PC is set because the PC property writes through regs.
		/// Every GPR and FPR also gets its own PC field set to the entry point.
		/// </summary>
		public TraceHead(Tracer owner, uint ep)
		{
			this.regs = new SYRIRIA.MIPS.Registers.Registers(this);
			foreach (SYRIRIA.MIPS.Registers.RegGPR gpr in regs.gpr)
			{
				gpr.PC = ep;
			}

			foreach (SYRIRIA.MIPS.Registers.RegFPR fpr in regs.fpr)
			{
				fpr.PC = ep;
			}
			
		    this.parent = owner;
			this.entry_point = ep;
			this.PC = ep;
			this.func = new Function(ep);
		}
    }
}

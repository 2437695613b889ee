/*
 * Tracks the registers one TraceHead sees while tracing: per-register histories for the general
 * registers, plus floating-point and COP0 slots and the pc that TraceHead.PC reads and writes. The
 * starting general-register states follow the MIPS calling convention: $0 is defined; $4-$7, $29
 * and $31 are usable; $16-$23 and $30 must be preserved. ReadyGprOperation pushes a new record
 * onto a register's history for each use, and MatchInsnHistory and LastWritePC walk that chain
 * back through Previous.
 */
using System;

using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Tracer
{
	public class Registers
	{
		public TraceHead head;
		
		// Register state containers
		public RegGPR[] gpr = new RegGPR[]
		{
			new RegGPR("",0,RegisterState.Defined),
			new RegGPR("",1),
			new RegGPR("",2),
			new RegGPR("",3),
			new RegGPR("",4,RegisterState.Usable),
			new RegGPR("",5,RegisterState.Usable),
			new RegGPR("",6,RegisterState.Usable),
			new RegGPR("",7,RegisterState.Usable),
			new RegGPR("",8),
			new RegGPR("",9),
			new RegGPR("",10),
			new RegGPR("",11),
			new RegGPR("",12),
			new RegGPR("",13),
			new RegGPR("",14),
			new RegGPR("",15),
			new RegGPR("",16, RegisterState.MustBePreserved),
			new RegGPR("",17, RegisterState.MustBePreserved),
			new RegGPR("",18, RegisterState.MustBePreserved),
			new RegGPR("",19, RegisterState.MustBePreserved),
			new RegGPR("",20, RegisterState.MustBePreserved),
			new RegGPR("",21, RegisterState.MustBePreserved),
			new RegGPR("",22, RegisterState.MustBePreserved),
			new RegGPR("",23, RegisterState.MustBePreserved),
			new RegGPR("",24),
			new RegGPR("",25),
			new RegGPR("",26),
			new RegGPR("",27),
			new RegGPR("",28),
			new RegGPR("",29,RegisterState.Usable),
			new RegGPR("",30, RegisterState.MustBePreserved),
			new RegGPR("",31,RegisterState.Usable)
		};
		
		public RegFPR[] fpr = new RegFPR[]
		{
			new RegFPR("",0),
			new RegFPR("",1),
			new RegFPR("",2),
			new RegFPR("",3),
			new RegFPR("",4),
			new RegFPR("",5),
			new RegFPR("",6),
			new RegFPR("",7),
			new RegFPR("",8),
			new RegFPR("",9),
			new RegFPR("",10),
			new RegFPR("",11),
			new RegFPR("",12),
			new RegFPR("",13),
			new RegFPR("",14),
			new RegFPR("",15),
			new RegFPR("",16),
			new RegFPR("",17),
			new RegFPR("",18),
			new RegFPR("",19),
			new RegFPR("",20),
			new RegFPR("",21),
			new RegFPR("",22),
			new RegFPR("",23),
			new RegFPR("",24),
			new RegFPR("",25),
			new RegFPR("",26),
			new RegFPR("",27),
			new RegFPR("",28),
			new RegFPR("",29),
			new RegFPR("",30),
			new RegFPR("",31)
		};
		
		public RegCOP0[] cop0 = new RegCOP0[]
		{
			new RegCOP0("",0),
			new RegCOP0("",1),
			new RegCOP0("",2),
			new RegCOP0("",3),
			new RegCOP0("",4),
			new RegCOP0("",5),
			new RegCOP0("",6),
			new RegCOP0("",7),
			new RegCOP0("",8),
			new RegCOP0("",9),
			new RegCOP0("",10),
			new RegCOP0("",11),
			new RegCOP0("",12),
			new RegCOP0("",13),
			new RegCOP0("",14),
			new RegCOP0("",15),
			new RegCOP0("",16),
			new RegCOP0("",17),
			new RegCOP0("",18),
			new RegCOP0("",19),
			new RegCOP0("",20),
			new RegCOP0("",21),
			new RegCOP0("",22),
			new RegCOP0("",23),
			new RegCOP0("",24),
			new RegCOP0("",25),
			new RegCOP0("",26),
			new RegCOP0("",27),
			new RegCOP0("",28),
			new RegCOP0("",29),
			new RegCOP0("",30),
			new RegCOP0("",31),
		};
		
		public uint pc;
		public uint hi;
		public uint lo;
		
		public void ReadyGprOperation(uint reg_id,Instruction insn,InsnID insn_id,RegisterState state,RegUse use)
		{
			// State Keep copies the current record's state, and any other value replaces it.
			RegGPR r = new RegGPR(
				gpr[reg_id].Name,
				(int)reg_id,
				(state == RegisterState.Keep ? gpr[reg_id].State : state)
			);
			
						
			// This check uses the old record's state, not the new one.
			if(use == RegUse.Read && gpr[reg_id].State == RegisterState.Undefined)
			{
				throw new InvalidCodeException(String.Format(
					"Use of uninitialized and non-inherited register ${0}.",
					reg_id
				));
			}
			
			// An SW that reads a MustBePreserved register marks the new record Undefined, so a
			// later read of that register throws unless a write first gives it another state.
			if(use == RegUse.Read && gpr[reg_id].State == RegisterState.MustBePreserved && insn_id == InsnID.SW)
			{
				r.State = RegisterState.Undefined;		
			}
			
			r.PC = head.PC;
			r.Instruction = insn;
			r.InstructionID = insn_id;
			// The new record links back to the old one and inherits its value, then replaces it in
			// the array.
			r.Previous = gpr[reg_id];
			r.UseMode = use;
			r.Value = gpr[reg_id].Value;
			
			gpr[reg_id] = r;
		}
		
		/// <summary>
		/// Returns true when the latest records, newest first, carry insn_ids in order: with {A,
		/// B}, the last record's ID must be A and the one before it B. An empty array gives true,
		/// and a chain shorter than the array gives false.
		/// </summary>
		public bool MatchInsnHistory(uint reg_id,InsnID[] insn_ids)
		{
			RegGPR r = gpr[reg_id];
			int i = 0;
			
			for(i = 0; i < insn_ids.Length; i++)
			{
				if(r == null || r.InstructionID != insn_ids[i])
				{
					break;
				}
				
				r = (RegGPR)r.Previous;
			}
			
			if(i == insn_ids.Length)
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Starts at r.Previous, so r itself is never considered, and returns the PC of the nearest
		/// earlier Write record, or 0 when there is none.
		/// </summary>
		public uint LastWritePC(RegGPR r)
		{
			RegGPR rgpr = ((RegGPR)(r.Previous));
			while(rgpr != null)
			{
				if(rgpr.UseMode == RegUse.Write)
				{
					return rgpr.PC;
				}

				rgpr = (RegGPR)rgpr.Previous;
			}
			
			return 0;
		}

		public Registers(TraceHead h)
		{
			head = h;
		}
	}
}

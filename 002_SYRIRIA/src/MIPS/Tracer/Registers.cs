/*
 * Holds the register file for one trace head: 32 general-purpose, 32 floating-point and 32 COP0
 * registers, plus pc, hi and lo. Each general-purpose slot holds the newest RegGPR record. Every
 * operation puts a new record in the slot that links back to the old one, so the slot is the head
 * of a per-register history chain. ReadyGprOperation extends that chain, MatchInsnHistory compares
 * its newest entries with an instruction pattern, and LastWritePC walks it back to the latest
 * write.
 */
namespace SYRIRIA.MIPS.Tracer
{
    public class Registers
    {
        /// <summary>
        /// The head supplies the PC that is stamped on every new register record.
        /// </summary>
        public TraceHead head;
        /// <summary>
        /// Initial states follow the MIPS calling convention: $zero is Defined; the argument
        /// registers 4 to 7, $sp (29) and $ra (31) are Usable; 16 to 23 and 30 are MustBePreserved.
        /// The rest take the RegGPR constructor's default.
        /// </summary>
        public RegGPR[] gpr = {
            new RegGPR("", 0, RegisterState.Defined),   new RegGPR("", 1),
                          new RegGPR("", 2),            new RegGPR("", 3),
                          new RegGPR("", 4, RegisterState.Usable),
                          new RegGPR("", 5, RegisterState.Usable),
                          new RegGPR("", 6, RegisterState.Usable),
                          new RegGPR("", 7, RegisterState.Usable),
                          new RegGPR("", 8),            new RegGPR("", 9),
                          new RegGPR("", 10),           new RegGPR("", 11),
                          new RegGPR("", 12),           new RegGPR("", 13),
                          new RegGPR("", 14),           new RegGPR("", 15),
                          new RegGPR("", 16, RegisterState.MustBePreserved),
                          new RegGPR("", 17, RegisterState.MustBePreserved),
                          new RegGPR("", 18, RegisterState.MustBePreserved),
                          new RegGPR("", 19, RegisterState.MustBePreserved),
                          new RegGPR("", 20, RegisterState.MustBePreserved),
                          new RegGPR("", 21, RegisterState.MustBePreserved),
                          new RegGPR("", 22, RegisterState.MustBePreserved),
                          new RegGPR("", 23, RegisterState.MustBePreserved),
                          new RegGPR("", 24),           new RegGPR("", 25),
                          new RegGPR("", 26),           new RegGPR("", 27),
                          new RegGPR("", 28),
                          new RegGPR("", 29, RegisterState.Usable),
                          new RegGPR("", 30, RegisterState.MustBePreserved), 
                          new RegGPR("", 31, RegisterState.Usable)
                        };

        public RegFPR[] fpr = {
                          new RegFPR("", 0),            new RegFPR("", 1),
                          new RegFPR("", 2),            new RegFPR("", 3),
                          new RegFPR("", 4),            new RegFPR("", 5),
                          new RegFPR("", 6),            new RegFPR("", 7),
                          new RegFPR("", 8),            new RegFPR("", 9),
                          new RegFPR("", 10),           new RegFPR("", 11),
                          new RegFPR("", 12),           new RegFPR("", 13),
                          new RegFPR("", 14),           new RegFPR("", 15),
                          new RegFPR("", 16),           new RegFPR("", 17),
                          new RegFPR("", 18),           new RegFPR("", 19),
                          new RegFPR("", 20),           new RegFPR("", 21),
                          new RegFPR("", 22),           new RegFPR("", 23),
                          new RegFPR("", 24),           new RegFPR("", 25),
                          new RegFPR("", 26),           new RegFPR("", 27),
                          new RegFPR("", 28),           new RegFPR("", 29),
                          new RegFPR("", 30),           new RegFPR("", 31)
                        };

        public RegCOP0[] cop0 = {
                               new RegCOP0("", 0),          new RegCOP0("", 1),
                               new RegCOP0("", 2),          new RegCOP0("", 3),
                               new RegCOP0("", 4),          new RegCOP0("", 5),
                               new RegCOP0("", 6),          new RegCOP0("", 7),
                               new RegCOP0("", 8),          new RegCOP0("", 9),
                               new RegCOP0("", 10),         new RegCOP0("", 11),
                               new RegCOP0("", 12),         new RegCOP0("", 13),
                               new RegCOP0("", 14),         new RegCOP0("", 15),
                               new RegCOP0("", 16),         new RegCOP0("", 17),
                               new RegCOP0("", 18),         new RegCOP0("", 19),
                               new RegCOP0("", 20),         new RegCOP0("", 21),
                               new RegCOP0("", 22),         new RegCOP0("", 23),
                               new RegCOP0("", 24),         new RegCOP0("", 25),
                               new RegCOP0("", 26),         new RegCOP0("", 27),
                               new RegCOP0("", 28),         new RegCOP0("", 29),
                               new RegCOP0("", 30),         new RegCOP0("", 31) 
                             };

        /// <summary>
        /// These are plain values and keep no history chain.
        /// </summary>
        public uint pc;
        public uint hi;
        public uint lo;

        public Registers(TraceHead h)
        {
            head = h;
        }

        public void ReadyGprOperation(uint reg_id, ISA.Instruction insn, 
            ISA.InsnID insn_id, RegisterState state, RegUse use)
        {
            // Keep carries the register's current state into the new record, and any other state
            // replaces it.
            RegGPR t = new RegGPR(gpr[reg_id].Name, (int)reg_id, state ==
                RegisterState.Keep ? gpr[reg_id].State : state);

            // Avoid using uninitialized registers
            if (use == RegUse.Read && gpr[reg_id].State == RegisterState.Unknown)
                throw new InvalidCodeException("Use of uninitialized and " +
                    "non-inherited register $" + reg_id + ".");

            // Allow the Stack Builder to assume that calls to 
            // non-function code save $ra on the stack.
            if (use == RegUse.Read && gpr[reg_id].State == 
                RegisterState.MustBePreserved && insn_id == 
                ISA.InsnID.SW)
                    t.State = RegisterState.Undefined;
            
            // The new record takes the head's PC, links to the old record through Previous, and
            // carries the old Value forward unchanged.
            t.PC = head.PC;
            t.Instruction = insn;
            t.InstructionID = insn_id;
            t.Previous = gpr[reg_id];
            t.UseMode = use;
            t.Value = gpr[reg_id].Value;
            
            // The new record becomes the chain head, and older records stay reachable only through
            // Previous.
            gpr[reg_id] = t;
        }

        /// <summary>
        /// insn_ids[0] is matched against the newest record, insn_ids[1] against the one before it,
        /// and so on. For example, {SW, LW} matches when the last operation was SW and the one
        /// before it was LW. An empty pattern always matches, and a chain shorter than the pattern
        /// never does.
        /// </summary>
        public bool MatchInsnHistory(uint reg_id, ISA.InsnID[] insn_ids)
        {
            RegGPR r = gpr[reg_id];

            int s;
            for (s = 0; s < insn_ids.Length; s++)
            {
                if (r == null || r.InstructionID != insn_ids[s])
                    break;

                r = (RegGPR)r.Previous;
            }

            return s == insn_ids.Length;
        }

        public uint LastWritePC(RegGPR r)
        {
            // The walk starts at r.Previous, so r itself is never returned even if r is a write.
            RegGPR t = (RegGPR)r.Previous;

            while (t != null)
            {
                if (t.UseMode == RegUse.Write)
                    return t.PC;

                t = (RegGPR)t.Previous;
            }

            // This returns 0 when no earlier record in the chain is a write.
            return 0;
        }
    }
}

/*
 * Records what a trace learns about one function's stack frame: the frame size taken by a negative
 * stack adjustment, the amount given back later, the offset where the return address is written,
 * and the slots where callee-saved registers are spilled. StackRequest must see the allocation
 * before any release. It throws ABIException on a release that comes first or on a second
 * allocation. NoteWriteReg reads register states from the trace head, so whether a store counts as
 * a save depends on that head's tracking.
 */
using System.Collections;
using System.Collections.Generic;
using SYRIRIA.DCPU.ISA;

namespace SYRIRIA.MIPS.Tracer {
    public class Stack {
        private int _size;
        private int _taken;
        private int _returned;
        private int _ra_offset;

        public int Size { get { return this._size; } set { this._size = value; } }
        public int Requested { get { return this._taken; } set { this._taken = value; } }
        public int Returned { get { return this._returned; } set { this._returned = value; } }

        /// <summary>
        /// Nine slots: indexes 0 to 7 hold GPR16 to GPR23 ($s0 to $s7) and index 8 holds GPR30
        /// ($s8). A slot with no recorded save stays null.
        /// </summary>
        private Stack.Saved[] _regs_saved = new Stack.Saved[9];
        /// <summary>
        /// Returns the live array, not a copy, so later notes show up in it.
        /// </summary>
        public Stack.Saved[] GetSaved() { return this._regs_saved; }

        public int RaOffset { get { return this._ra_offset; } }

        /// <summary>
        /// amount is the signed adjustment. For example, -32 on the first call sets Size and
        /// Requested to 32, and a later 32 is stored as Returned. A zero or positive amount before
        /// any frame exists throws. A repeated positive amount overwrites Returned.
        /// </summary>
        public void StackRequest(int amount, uint pc, SYRIRIA.MIPS.ISA.Instruction insn) {
            if (this._size == 0) {
                if (amount < 0) {
                    this._size = -amount;
                    this._taken = -amount;
                } else {
                    throw new ABIException("Returning stack before pulling it.");
                }
            } else {
                if (amount < 0) {
                    throw new ABIException("Pulling stack twice.");
                } else {
                    this._returned = amount;
                }
            }
        }

        public void StackUse(int offset, uint pc, SYRIRIA.MIPS.ISA.Instruction insn) {

        }

        /// <summary>
        /// Only the latest offset is kept, and RaOffset reads 0 until this is called.
        /// </summary>
        public void NoteWriteRA(int offset, uint pc, SYRIRIA.MIPS.ISA.Instruction insn) {
            this._ra_offset = offset;
        }

        public void NoteReadRA(int offset, uint pc, SYRIRIA.MIPS.ISA.Instruction insn) {

        }

        public void NoteWriteReg(int offset, int reg, TraceHead head) {
            // The slot is reg minus GPR16, so GPR18 maps to slot 2 and is named $s2.
            if (reg >= (int)RegisterIndex.GPR16 && reg <= RegisterIndex.GPR23) {
                // A store counts as a save only while the head marks the register MustBePreserved.
                // A later save of the same register replaces the earlier record.
                if (head.Regs.gpr[reg].State == RegisterState.MustBePreserved) {
                    this._regs_saved[reg - RegisterIndex.GPR16] = new Stack.Saved(offset, "$s" + (reg - RegisterIndex.GPR16));
                }
            } else if (reg == RegisterIndex.GPR30) {
                if (head.Regs.gpr[reg].State == RegisterState.MustBePreserved) {
                    this._regs_saved[8] = new Stack.Saved(offset, "$s8");
                }
            }
        }

        public class Saved {
            private int offset;
            private string name;

            public int Offset { get { return this.offset; } set { this.offset = value; } }
            public string Name { get { return this.name; } set { this.name = value; } }

            public Saved(int offset, string name) {
                this.offset = offset;
                this.name = name;
            }
        }
    }
}

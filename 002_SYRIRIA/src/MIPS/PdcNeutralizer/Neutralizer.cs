/*
 * SetInput loads a block as a list of Instruction objects and resets the per-register pairing
 * state. Neutralize then walks the list once through a Skeleton whose opcode handlers were wired
 * in the constructor. The LUI handler remembers which instruction last loaded each register. A
 * later ADDIU, load or store that uses that register as its source or base then has the low 16
 * bits of both instructions cleared in place. Because the handlers share these fields, SetInput
 * must precede each Neutralize. The byte and word overloads fill a new list each time.
 */
using System.Collections.Generic;
using SYRIRIA.MIPS.InterpreterSkeleton;
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.PdcNeutralizer {
    /// <summary>
    /// This class neutralizes a MIPS basic block, stripping it of the parts
    /// that depend on where the function was placed: the immediates of LUI
    /// instructions used by ADDIU or by loads and stores, the low halves of
    /// those users, and the targets of jumps. Trailing zero words are trimmed.
    /// </summary>
    public class Neutralizer {
        /// <summary>
        /// The mask that neutralizing applied to each word: all ones where it is untouched,
        /// 0xFFFF0000 where its low half was cleared, 0xFC000000 where its jump target was.
        /// Sized to the input count by Reset. Neutralize copies its leading entries into the
        /// output.
        /// </summary>
        private uint[] masks;
        /// <summary>
        /// Position of current within input, set before each dispatch so that LUI can record it.
        /// </summary>
        private int index = 0;
        private Instruction current;

        private void InitJumpTables() {
            this.skel.ThrowException = false;
            this.skel.OpLUI = LUI;
            this.skel.OpADDIU = ADDIU;
            // Every integer and floating-point load and store shares one handler, because each
            // encodes its address as a base register plus a 16-bit offset.
            this.skel.OpLB = this.skel.OpLBU = this.skel.OpLD = this.skel.OpLDC1 = this.skel.OpLDL = this.skel.OpLDR = this.skel.OpLH = this.skel.OpLHU = this.skel.OpLL = this.skel.OpLW = this.skel.OpLWC1 = this.skel.OpLWL = this.skel.OpLWR = this.skel.OpLWU
                = this.skel.OpSB = this.skel.OpSD = this.skel.OpSDC1 = this.skel.OpSDL = this.skel.OpSDR = this.skel.OpSH = this.skel.OpSC = this.skel.OpSW = this.skel.OpSWC1 = this.skel.OpSWL = this.skel.OpSWR = LoadStore;
            this.skel.OpJ = this.skel.OpJAL = Jump;
        }

        private void LUI() {
            // Only the latest LUI per register is remembered, so a second LUI to the same register
            // replaces the stored index.
            have_lui[current.RT] = true;
            lui_index[current.RT] = index;
        }

        private void ADDIU() {
            if (have_lui[current.RS]) {
                // For example, LUI 0x3C048012 paired with ADDIU 0x24843456 becomes 0x3C040000 and
                // 0x24840000, leaving only the opcodes and registers.
                input[lui_index[current.RS]].Word &= 0xFFFF0000;
                current.Word &= 0xFFFF0000;
                masks[lui_index[current.RS]] = masks[index] = 0xFFFF0000;
            }
            // This runs after the check, so ADDIU with rs equal to rt still consumes the pair
            // before the destination's pairing is dropped.
            have_lui[current.RT] = false;
        }

        private void LoadStore() {
            if (have_lui[current.Base]) {
                input[lui_index[current.Base]].Word &= 0xFFFF0000;
                current.Word &= 0xFFFF0000;
                masks[lui_index[current.Base]] = masks[index] = 0xFFFF0000;
            }
            // This also clears the pairing for RT, so later users of that register are left
            // unmasked.
            have_lui[current.RT] = false;
        }

        private void Jump() {
            // Only J and JAL come here. Branches and register jumps keep their bits.
            current.TargetRaw = 0;
            masks[index] = 0xFC000000;
        }

        private void RemoveVolatiles() {
            for (int i = 0; i < input.Count; i++) {
                this.index = i;
                // The handler may edit current, and earlier entries through lui_index, before the
                // write-back below.
                this.skel.Execute(this.current = input[i]);
                input[i] = current;
            }
        }

        private List<Instruction> Trim() {
            int size = this.input.Count;
            // Drops trailing all-zero words. A block ending in two 0x00000000 words loses both,
            // and an all-zero block yields an empty list.
            for (; size > 0; size--) {
                if (input[size - 1].Word != 0) {
                    break;
                }
            }
            List<Instruction> retval = new List<Instruction>(size);
            if (size == 0) {
                return retval;
            }
            for (int i = 0; i < size; i++) {
                retval.Add(input[i]);
            }
            return retval;
        }

        private void Reset() {
            // Clears pairings left from a previous block, so a LUI there cannot mask instructions
            // in this one.
            System.Array.Clear(have_lui, 0, 32);
            System.Array.Clear(lui_index, 0, 32);
            this.masks = new uint[input.Count];
            for (int i = 0; i < masks.Length; i++) {
                masks[i] = 0xFFFFFFFF;
            }
        }

        public void SetInput(byte[] bytes, int offset) {
            // Steps four bytes per word, starting at offset, into a new list.
            input = new List<Instruction>();
            for (int i = 0; i + offset < bytes.Length; i += 4) {
                input.Add(new Instruction(bytes, i + offset));
            }
            Reset();
        }

        public void SetInput(uint[] words, int offset) {
            input = new List<Instruction>();
            for (int i = 0; i + offset < words.Length; i++) {
                input.Add(new Instruction(words[i + offset]));
            }
            Reset();
        }

        public void SetInput(List<Instruction> instructions) {
            // Keeps the caller's list itself, so Neutralize edits those Instruction objects in
            // place.
            this.input = instructions;
            Reset();
        }

        public NeutralizerOutput Neutralize() {
            NeutralizerOutput m = new NeutralizerOutput();
            RemoveVolatiles();
            m.Instructions = Trim();
            m.Masks = new uint[m.Instructions.Count];
            // Copies only as many mask entries as instructions survived trimming.
            System.Array.Copy(masks, m.Masks, m.Instructions.Count);
            return m;
        }

        private List<Instruction> input = new List<Instruction>();
        private Skeleton skel = new Skeleton();

        private int[] lui_index = new int[32];
        private bool[] have_lui = new bool[32];

        public Neutralizer() {
            InitJumpTables();
        }

        public class NeutralizerOutput {
            public List<Instruction> Instructions;
            public uint[] Masks;
        }
    }
}

/*
 * Models a tree of code blocks for disassembly listings. Each block keeps an ordered Entities list
 * in which instructions and child blocks interleave, plus a separate Children list and a Parent
 * link; NewChildBlock keeps all three in step. StringBlock walks the tree recursively, printing a
 * name line, then each instruction disassembled at its address, and each child block indented four
 * more columns.
 */
using System.Collections.Generic;
using SYRIRIA.MIPS.Disassembler;
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Decompiler.CFlowAnalyzer
{
    using System;

    public class Block
    {
        // block instructions
        private List<BlockEntity> _entities = new List<BlockEntity>();
        // address of the beginning of the block's target
        uint _offset_start;
        uint _offset_end;
        // Block info
        Block _parent;          // The block that surrounds this
        /// <summary>
        /// Holds child blocks only; their position among the instructions comes from Entities.
        /// </summary>
        List<Block> _children = new List<Block>();
        string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<BlockEntity > Entities
        {
            get { return _entities; }
        }
        public Block Parent
        {
            // Null for a block made with the parameterless constructor.
            get { return _parent; }
            set { _parent = value; }
        }
        public List<Block> Children
        {
            get { return _children; }
        }
        // address of the beginning of the block's target
        public uint OffsetStart
        {
            get { return _offset_start; }
            set { _offset_start = value; }
        }
        public uint OffsetEnd
        {
            get { return _offset_end; }
            set { _offset_end = value; }
        }

        /// <summary>
        /// Creates a new block inside a parent block.
        /// </summary>
        public Block(Block parent)
        {
            _parent = parent;
        }
        /// <summary>
        /// Creates a new top-level block.
        /// </summary>
        public Block()
        {
        }

        /// <summary>
        /// Set up a new child block to this one
        /// <returns>The new child block.</returns>
        /// </summary>
        public Block NewChildBlock()
        {
            Block b = new Block(this);
            Children.Add(b);
            // The child is appended after whatever has been added so far, so instructions added to
            // this block later print after it.
            Entities.Add(new BlockEntity(b));
            return b;
        }
        /// <summary>
        /// Add an instruction to this block.
        /// <param name="i">The instruction to add.</param>
        /// </summary>
        public void AddInstruction(Instruction i)
        {
            this.Entities.Add(new BlockEntity(i));
        }

        /// <summary>
        /// Does the block contain this offset?
        /// <returns>Determines if a specified address is within a block's boundaries.</returns>
        /// </summary>
        public bool IsWithin(uint offset)
        {
            // The range is half-open; both bounds start at 0, so no offset is within a block until
            // they are set.
            if (offset >= OffsetStart && offset < OffsetEnd)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            // The count includes child blocks, each counted once.
            return String.Format("{{ Block; {0} entities }}", this.Entities.Count);
        }

        // turns the block into an indented disassembly listing
        public static string StringBlock(Block b)
        {
            // One disassembler is created here and passed down the whole recursion; top-level
            // contents start at indent 4.
            SYRIRIA.MIPS.Disassembler.Disassembler d = new SYRIRIA.MIPS.Disassembler.Disassembler();
            return StringBlock(b, 4, d);
        }
        private static string StringBlock(Block b, int indent, SYRIRIA.MIPS.Disassembler.Disassembler d)
        {
            string ret = Environment.NewLine;
            int j = 0;

            if (b.Name != null)
            {
                // The name sits one level left of its contents, which puts it at column 0 for the
                // top-level block.
                ret += "".PadLeft(indent - 4) + b.Name + ":" + Environment.NewLine;
            }
            foreach (BlockEntity i in b.Entities)
            {
                if (i.IsBlock)
                {
                    ret += StringBlock(i.EntityBlock, indent + 4, d);
                    // j steps past the instructions the child block holds, so the instructions
                    // after it are disassembled at their own addresses.
                    j += 4 * CountInstructions(i.EntityBlock);
                }
                else
                {
                    DisassemblerOutput o = d.Disassemble((uint)(b.OffsetStart + j), i.EntityInstruction);
                    // The mnemonic is left-aligned in 12 columns, with the operands after it.
                    ret += "".PadLeft(indent) + String.Format("{0,-12}{1}", o.Opcode, o.Operands) + Environment.NewLine;
                    j += 4;
                }
            }
            // Each block's text starts and ends with a newline, so nested blocks are set off by
            // blank lines.
            return ret + Environment.NewLine;
        }
        internal static int CountInstructions(Block b)
        {
            int n = 0;
            foreach (BlockEntity i in b.Entities)
            {
                n += i.IsBlock ? CountInstructions(i.EntityBlock) : 1;
            }
            return n;
        }
    }
}

/*
 * Tests three things: the Skeleton's dispatch of words to its tables' handlers, CFlow's nesting of
 * branch targets into blocks and their printed form, and the Disassembler's fallback to data form.
 * Each test builds its own decoder or analyzer from literal instruction words, and most of those
 * words have their assembly written beside them.
 */
using System.Collections.Generic;
using System.Linq;
using SYRIRIA.MIPS.Decompiler.CFlowAnalyzer;
using SYRIRIA.MIPS.Disassembler;
using SYRIRIA.MIPS.InterpreterSkeleton;
using SYRIRIA.MIPS.ISA;
using Xunit;

namespace SYRIRIA.Tests
{
    public class DecodingTests
    {
        [Fact]
        public void Skeleton_SendsWordsOfEachTableToTheirHandlers_AndThrowsOnUnhandled()
        {
            Skeleton skel = new Skeleton();
            List<string> seen = new List<string>();
            skel.OpLUI = () => seen.Add("lui");
            skel.OpADDU = () => seen.Add("addu");
            skel.OpBGEZ = () => seen.Add("bgez");
            skel.OpMTC0 = () => seen.Add("mtc0");
            skel.OpADD_D = () => seen.Add("add.d");
            skel.OpBC1T = () => seen.Add("bc1t");

            // One word for each table named by the handlers: main, special, regimm, cop0, cop1
            // double format and cop1 branch. Each word has to reach its own handler, in this
            // order.
            foreach (uint word in new uint[] { 0x3C048012, 0x00851021, 0x04810001, 0x40886000, 0x46241000, 0x45010001 })
                skel.Execute(word);

            Assert.Equal(new[] { "lui", "addu", "bgez", "mtc0", "add.d", "bc1t" }, seen);
            // A word whose slot has no handler throws here, because ThrowException keeps its
            // default.
            Assert.Throws<Skeleton.UnhandledOpcodeException>(() => skel.Execute(0x00000001));
        }

        /// <summary>
        /// A loop closed by a backward BNE, then a forward BEQ over one instruction.
        /// </summary>
        private static readonly uint[] Function =
        {
            0x27BDFFE8, // 80000000 addiu $sp, $sp, -24
            0x24020000, // 80000004 addiu $v0, $r0, 0
            0x2484FFFF, // 80000008 addiu $a0, $a0, -1
            0x1480FFFE, // 8000000C bne $a0, $r0, 80000008
            0x00000000, // 80000010 sll $r0, $r0, 0
            0x10A00002, // 80000014 beq $a1, $r0, 80000020
            0x00000000, // 80000018 sll $r0, $r0, 0
            0x24420001, // 8000001C addiu $v0, $v0, 1
            0x03E00008, // 80000020 jr $ra
            0x27BD0018, // 80000024 addiu $sp, $sp, 24
        };

        [Fact]
        public void CFlow_NestsBranchedBlocks_AndStringBlockListsThem()
        {
            CFlow flow = new CFlow(0x80000000, Function.Select(w => new Instruction(w)).ToList());

            flow.Perform();

            Block top = flow.Result;
            // Each branch target becomes a child block. The BNE opens the loop block at 80000008.
            // The BEQ skips the instruction at 8000001C, so that instruction becomes a block
            // ending at the BEQ's target 80000020.
            Assert.Equal(new[] { 0x80000008u, 0x8000001Cu }, top.Children.Select(b => b.OffsetStart));
            Assert.Equal(new[] { "$L80000008", "$L8000001C" }, top.Children.Select(b => b.Name));
            // The loop block holds the body, the BNE and its delay slot; the if block holds only
            // the skipped addiu.
            Assert.Equal(new uint[] { 0x2484FFFF, 0x1480FFFE, 0 }, top.Children[0].Entities.Select(e => e.EntityInstruction.Word));
            Assert.Equal(0x24420001u, Assert.Single(top.Children[1].Entities).EntityInstruction.Word);
            string nl = System.Environment.NewLine;
            // StringBlock indents each nesting level four more spaces and pads mnemonics to twelve
            // columns. Each block starts with an empty line, followed by the label for a child,
            // and ends with another empty line.
            Assert.Equal(
                nl +
                "    addiu       $sp, $sp, -24" + nl +
                "    addiu       $v0, $r0, 0" + nl +
                nl + "    $L80000008:" + nl +
                "        addiu       $a0, $a0, -1" + nl +
                "        bne         $a0, $r0, 0x80000008" + nl +
                "        sll         $r0, $r0, 0" + nl + nl +
                "    beq         $a1, $r0, 0x80000020" + nl +
                "    sll         $r0, $r0, 0" + nl +
                nl + "    $L8000001C:" + nl +
                "        addiu       $v0, $v0, 1" + nl + nl +
                "    jr          $ra" + nl +
                "    addiu       $sp, $sp, 24" + nl + nl,
                Block.StringBlock(top));

            // A loop that ends where the block around it ends: the return after it is the top's.
            flow = new CFlow(0x80000000, new uint[] { 0x10800004, 0, 0x24A5FFFF, 0x14A0FFFE, 0, 0x03E00008, 0 }.Select(w => new Instruction(w)).ToList());
            flow.Perform();
            // The BEQ reaches 0x80000000 + 4 * 4 + 4 = 0x80000014, which takes in the whole loop,
            // so only the BEQ, the return and their delay slots stay in the top block.
            Assert.Equal(new uint[] { 0x10800004, 0, 0x03E00008, 0 }, flow.Result.Entities.Where(e => e.IsInstruction).Select(e => e.EntityInstruction.Word));

            // A loop around an if: the if's block moves into the loop's block with the body.
            flow = new CFlow(0x80000000, new uint[] { 0x2484FFFF, 0x10A00002, 0, 0x24420001, 0x1480FFFB, 0, 0x03E00008, 0 }.Select(w => new Instruction(w)).ToList());
            flow.Perform();
            Block loop = Assert.Single(flow.Result.Children);
            Assert.Same(loop, Assert.Single(loop.Children).Parent);
            // The addiu, the BEQ and its slot, the if's block, the BNE and its slot.
            Assert.Equal(6, loop.Entities.Count);
        }

        [Fact]
        public void Disassembler_NamesBc1f_AndGivesUnnamedWordsInDataForm()
        {
            // The first word is one that no Ops table names.
            DisassemblerOutput o = new Disassembler().Disassemble(0x80000000, new Instruction(0x70000000));
            DisassemblerOutput bc1f = new Disassembler().Disassemble(0x80000000, new Instruction(0x45000003));

            Assert.Equal(".word", o.Opcode);
            Assert.Equal("0x70000000", o.Operands);
            // The target is pc plus (short)3 << 2 plus 4: 0x80000000 + 12 + 4 = 0x80000010.
            Assert.Equal("bc1f 0x80000010", bc1f.Opcode + " " + bc1f.Operands);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using SYRIRIA.MIPS.Tracer;
using SYRIRIA.Zelda64;
using Xunit;

namespace SYRIRIA.Tests
{
    public class TracerTests
    {
        /// <summary>
        /// Two functions at 0x80000000: the first takes a frame, saves $ra, builds an address,
        /// branches, calls the second and returns; the second only returns.
        /// </summary>
        private static readonly uint[] Program =
        {
            0x27BDFFE8, // 00 addiu $sp, $sp, -24
            0xAFBF0014, // 04 sw $ra, 20($sp)
            0x3C048000, // 08 lui $a0, 0x8000
            0x24840040, // 0C addiu $a0, $a0, 0x40
            0x14A00003, // 10 bne $a1, $r0, 0x20
            0x00000000, // 14 nop
            0x04A10003, // 18 bgez $a1, 0x28
            0x00000000, // 1C nop
            0x0C00000E, // 20 jal 0x80000038
            0x00000000, // 24 nop
            0x8FBF0014, // 28 lw $ra, 20($sp)
            0x27BD0018, // 2C addiu $sp, $sp, 24
            0x03E00008, // 30 jr $ra
            0x00000000, // 34 nop
            0x03E00008, // 38 jr $ra
            0x00000000, // 3C nop
        };

        internal static byte[] Bytes(params uint[] words)
        {
            return words.SelectMany(w => new[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w }).ToArray();
        }

        private static Tracer Trace(params uint[] words)
        {
            Tracer tracer = new Tracer(Bytes(words), 0x80000000, new uint[] { (uint)words.Length * 4, 0x10, 0, 0 });
            tracer.Run();
            return tracer;
        }

        private static void AssertTwoFunctions(Tracer tracer)
        {
            Function[] functions = tracer.Functions.OrderBy(f => f.AddressStart).ToArray();
            Assert.Equal(new[] { 0x80000000u, 0x80000038u }, functions.Select(f => f.AddressStart));
            Assert.Equal(new[] { 0x80000038u, 0x80000040u }, functions.Select(f => f.AddressEnd));
        }

        [Fact]
        public void Run_FindsFunctionsSymbolsRelocationsAndFrames()
        {
            Tracer tracer = Trace(Program);

            AssertTwoFunctions(tracer);
            Function first = tracer.Functions.Single(f => f.AddressStart == 0x80000000);
            Assert.Equal(new[] { 0x80000038u }, first.SubCalls);
            Assert.Equal(new[] { 0x80000020u, 0x80000028u }, first.BranchTargets);
            Assert.Equal(new[] { 0x80000030u }, first.ReturnAddresses);
            Assert.Equal(24, first.Stack.Size);
            Assert.Equal(20, first.Stack.RaOffset);
            Assert.Equal(new[] { "$L80000020", "$L80000028", "data_80000040", "func_80000000", "func_80000038" },
                tracer.Symbols.Select(s => s.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "80000008 R_MIPS_HI16 data_80000040", "8000000C R_MIPS_LO16 data_80000040", "80000020 R_MIPS_26 func_80000038" },
                tracer.Relocations.OrderBy(r => r.Location).Select(r => string.Format("{0:X8} {1} {2}", r.Location, r, r.Symbol)));
            Assert.Equal(0u, tracer.Symbols.Single(s => s.Name == "func_80000038").Flags & SYRIRIA.Elf.Symbol.FlagValues.IsExternal);
            Assert.Equal(".data", tracer.GetSection(0x80000048).Name);
        }

        [Fact]
        public void Run_RunsDelaySlotsOnce_AndEndsOnlyAtAReturnNoBranchPasses()
        {
            // A sw $s0 in a beq's delay slot; then a function whose beq jumps past its first jr $ra.
            Function saves = Assert.Single(Trace(0x27BDFFE0, 0xAFBF001C, 0x10800002, 0xAFB00018, 0, 0x8FBF001C, 0x03E00008, 0x27BD0020).Functions);
            Function early = Assert.Single(Trace(0x10A00003, 0, 0x03E00008, 0, 0x03E00008, 0).Functions);

            Assert.Equal(0x80000020u, saves.AddressEnd);
            Assert.Equal(0x80000018u, early.AddressEnd);
        }

        [Fact]
        public void Overlay_IsTracedFromItsFile()
        {
            // The trailer: four section sizes, no relocation entries, and the distance back to them.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Bytes(Program.Concat(new uint[] { 0x40, 0, 0, 0, 0, 0x18 }).ToArray()));

            Tracer tracer = new Tracer(new Overlay(path, 0x80000000));
            tracer.Run();
            File.Delete(path);

            AssertTwoFunctions(tracer);
        }

        [Theory]
        [InlineData(typeof(InvalidCodeException), "0x80000000: Use of uninitialized", new uint[] { 0x01091021, 0x03E00008, 0 })] // addu $v0, $t0, $t1
        [InlineData(typeof(ABIException), "delay slot", new uint[] { 0x14A00002, 0x14A00002, 0, 0x03E00008, 0 })] // bne in a bne's slot
        [InlineData(typeof(InvalidCodeException), "Invalid code encountered. 0x34A40001", new uint[] { 0x34A40001, 0x03E00008, 0 })] // ori
        [InlineData(typeof(ABIException), "Returning stack before pulling it", new uint[] { 0x27BD0018, 0x03E00008, 0 })] // addiu $sp, $sp, 24
        public void Run_StopsOnInvalidCode(Type exception, string message, uint[] words)
        {
            Exception e = Assert.Throws(exception, () => Trace(words));

            Assert.Contains(message, e.Message);
        }
    }
}

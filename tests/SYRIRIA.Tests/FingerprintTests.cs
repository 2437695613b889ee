/*
 * Tests four things: fingerprint generation, saving and searching; the splitting of code into
 * functions; the clearing of address fields; and reading fingerprints from an SQLite database.
 * Caller builds the same function body with a chosen address pair and call word. Two images built
 * this way then differ only in fields that a fingerprint is expected to ignore. TracerTests.Bytes
 * turns words into the byte images that the searches read.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using SYRIRIA.Elf;
using SYRIRIA.MIPS.Fingerprints;
using SYRIRIA.MIPS.FunctionSegregator;
using SYRIRIA.MIPS.ISA;
using SYRIRIA.MIPS.PdcNeutralizer;
using Xunit;

namespace SYRIRIA.Tests
{
    public class FingerprintTests
    {
        private static List<Instruction> Insns(params uint[] words)
        {
            return words.Select(w => new Instruction(w)).ToList();
        }

        /// <summary>
        /// The middle of a function that builds an address and makes a call, with the address's
        /// halves and the call target given.
        /// </summary>
        private static uint[] Caller(uint hi, uint lo, uint jal)
        {
            // hi and lo are ORed into the low halves of the third and fourth words, and jal is put
            // in whole as the fifth.
            return new uint[]
            {
                0x27BDFFE8, 0xAFBF0014, 0x3C040000 | hi, 0x24840000 | lo, jal, 0,
                0x8FBF0014, 0x27BD0018, 0x03E00008, 0,
            };
        }

        [Fact]
        public void Fingerprints_AreSavedLoadedAndFoundElsewhere()
        {
            // Image A at 0x80000000: the caller, two zero words, then a function that returns 1.
            uint[] a = Caller(0x8000, 0x0100, 0x0C00000C).Concat(new uint[] { 0, 0, 0x24020001, 0x03E00008, 0 }).ToArray();
            // Image B at 0x80001000: a function that returns 2, then the caller with other values.
            uint[] b = new uint[] { 0x24020002, 0x03E00008, 0 }.Concat(Caller(0x8001, 0x0200, 0x0C000800)).ToArray();
            FingerprintManager made = new Generator().CreateManager(0x80000000, Insns(a));
            // Added by hand so that the round trip through the file carries relocations too.
            made.Fingerprints.Values.First().Relocations.Add(new Relocation(4, 0x10, "callee"));
            string path = Path.GetTempFileName();

            made.SaveToFile(path);
            FingerprintManager loaded = new FingerprintManager(path);
            File.Delete(path);

            Assert.Equal(made.Fingerprints.Keys.OrderBy(k => k), loaded.Fingerprints.Keys.OrderBy(k => k));
            foreach (Fingerprint f in made.Fingerprints.Values)
            {
                Fingerprint l = loaded.Fingerprints[f.Md5];
                // Goes through Fingerprint's own == and != operators rather than Assert.Equal.
                Assert.True(l == f && l != null);
                Assert.Equal(f.Names, l.Names);
                Assert.Equal(f.Masks, l.Masks);
                Assert.Equal(f.Instructions, l.Instructions);
                Assert.Equal(f.Relocations.Select(r => r.Type + " " + r.Location + " " + r.Symbol), l.Relocations.Select(r => r.Type + " " + r.Location + " " + r.Symbol));
            }
            // B's copy of the caller begins at 0x80001000 + 3 * 4 = 0x8000100C and matches A's
            // fingerprint at 0x80000000, although its address halves and call word differ.
            Match found = Assert.Single(loaded.SearchSlow(0x80001000, TracerTests.Bytes(b)));
            Assert.Equal("0x8000100C = 0x80000000", found.ToString());
            // A zero word followed by A's first word matches nothing.
            Assert.Empty(loaded.SearchSlow(0x80001000, TracerTests.Bytes(0, a[0])));
            // GetMatches compares two managers directly and finds the same function without a byte
            // search.
            Match matched = Assert.Single(made.GetMatches(new Generator().CreateManager(0x80001000, Insns(b))));
            Assert.Equal(0x8000100Cu, matched.Address);
        }

        [Fact]
        public void Segregator_EndsAtReturnUnlessABranchReachesPast_AndSkipsZeroWords()
        {
            // The BEQ reaches 0 + 3 * 4 + 4 = 0x10, past the first return, so the first function
            // runs on through the second return and its slot. Ends are exclusive: 0x18 - 0 = 24
            // bytes. The zero word at 0x18 belongs to no function.
            Segregator segregator = new Segregator(0x80000000, new uint[]
            {
                0x10A00003, 0, // beq $a1, $r0, 0x80000010
                0x03E00008, 0, // jr $ra
                0x03E00008, 0, // jr $ra
                0,
                0x03E00008, 0, // jr $ra
            });
            // A backward j after a noted return ends the function with its delay slot.
            Segregator loop = new Segregator(0x80000000, new uint[] { 0x10800003, 0, 0x03E00008, 0, 0x2484FFFF, 0x08000000, 0, 0x03E00008, 0 });

            List<Segregator.FunctionRange> ranges = segregator.Segregate();

            Assert.Equal(new[] { "0x80000000 - 0x80000018; 24b", "0x8000001C - 0x80000024; 8b" }, ranges.Select(r => r.ToString()));
            // The BEQ reaches 0x10, past the return at 8, so the function continues. The j at 0x14
            // targets the start, and the function ends after its slot at 0x18, giving 28 bytes.
            Assert.Equal(new[] { "0x80000000 - 0x8000001C; 28b", "0x8000001C - 0x80000024; 8b" }, loop.Segregate().Select(r => r.ToString()));
        }

        [Fact]
        public void Neutralizer_ClearsPlacedImmediatesAndJumpTargets_AndRecordsMasks_BlockByBlock()
        {
            Neutralizer neutralizer = new Neutralizer();
            neutralizer.SetInput(new uint[]
            {
                0x3C048012, 0x24843456, // lui $a0; addiu $a0, $a0
                0x3C058013, 0x8CA60010, // lui $a1; lw $a2, 0x10($a1)
                0x3C071234,             // lui $a3, used by nothing
                0x0C123456,             // jal
            }, 0);

            Neutralizer.NeutralizerOutput output = neutralizer.Neutralize();

            // Each lui and the instruction that uses its register lose their 16-bit immediate. The
            // lui of $a3 has no user, so it stays whole, and the jal keeps only its opcode bits.
            Assert.Equal(new uint[] { 0x3C040000, 0x24840000, 0x3C050000, 0x8CA60000, 0x3C071234, 0x0C000000 }, output.Instructions.Select(i => i.Word));
            // Ones mark the kept bits: 0xFFFF0000 for a cleared immediate, 0xFC000000 for a
            // cleared jump target and all ones for an untouched word.
            Assert.Equal(new uint[] { 0xFFFF0000, 0xFFFF0000, 0xFFFF0000, 0xFFFF0000, 0xFFFFFFFF, 0xFC000000 }, output.Masks);

            // A second block, from bytes or from words, is that block alone.
            neutralizer.SetInput(new byte[] { 0x03, 0xE0, 0x00, 0x08 }, 0);
            // The four bytes read as 0x03E00008, first byte highest, and nothing from the earlier
            // block carries over.
            Assert.Equal(new uint[] { 0x03E00008 }, neutralizer.Neutralize().Instructions.Select(i => i.Word));
            neutralizer.SetInput(new uint[] { 0x27BDFFE8 }, 0);
            Assert.Equal(new uint[] { 0x27BDFFE8 }, neutralizer.Neutralize().Instructions.Select(i => i.Word));
        }

        [Fact]
        public void Database_ReadsFingerprintsVariantsAndTheirSymbols()
        {
            string path = Path.GetTempFileName();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                SQLiteCommand cmd = conn.CreateCommand();
                // Database.sql from the output folder creates the tables. The rows add one
                // fingerprint with four instructions, two variant rows and three relocations of
                // variant 7.
                cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database.sql")) +
                    "INSERT INTO fingerprints VALUES (1, 'abc', 16);" +
                    "INSERT INTO instructions VALUES (1, 1006927890), (1, 612643926), (1, 201326608), (1, 0);" + // 3C048012 24843456 0C000010 0
                    "INSERT INTO variants VALUES (1, 7, 'A', 'a.o', 0), (1, 9, 'A', 'b.o', 0);" +
                    "INSERT INTO relocations VALUES (0, 1, 'table', 0, 5, 7), (4, 2, 'table', 0, 6, 7), (8, 3, 'callee', 0, 4, 7);";
                cmd.ExecuteNonQuery();
            }

            Database db = new Database(path);

            Assert.Null(db.GetFingerprint("unknown"));
            Database.Fingerprint fp = db.GetFingerprint("abc");
            Assert.Equal(new uint[] { 0x3C048012, 0x24843456, 0x0C000010, 0 }, fp.Instructions.Select(i => i.Word));
            Database.Variant variant = Assert.Single(fp.GetVariants());
            Assert.Equal(7, variant.Id);
            Assert.Equal(new[] { 7, 7, 7 }, variant.GetRelocations().Select(r => r.VariantId));
            // The addresses come from the instructions. The lui and addiu halves give 0x80120000 +
            // 0x3456 = 0x80123456 for table, and the jal's 0x10 << 2 in the 0x80000000 segment
            // gives 0x80000040 for callee.
            Assert.Equal(new[] { "80000040 callee", "80123456 table" },
                variant.GetAdditionalSymbols(fp.Instructions).Select(s => string.Format("{0:X8} {1}", s.Address, s.Name)));
        }
    }
}

/*
 * Tests N64 ROM reading and checksums in three byte orders, overlay parsing, cheat files in two
 * INI-style formats, and GameShark code compression and expansion. Write puts bytes or text into a
 * fresh temporary file and returns its path. The ROM and cheat tests reopen what they changed, so
 * the changes must reach the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SYRIRIA.Cheats;
using SYRIRIA.FileFormats;
using SYRIRIA.FileFormats.N64;
using SYRIRIA.N64;
using SYRIRIA.N64.CRC;
using SYRIRIA.Zelda64;
using Xunit;

namespace SYRIRIA.Tests
{
    public class N64Tests
    {
        private static string Write(byte[] bytes)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private static string Write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void Rom_ReadsTheSameWordsAndChecksumsInEveryByteOrder()
        {
            // A 0x101000-byte image whose first word is fixed and whose other words are computed
            // from their index.
            uint[] words = new uint[0x101000 / 4];
            words[0] = 0x80371240;
            for (int i = 1; i < words.Length; i++)
                words[i] = (uint)i * 2654435761u;
            byte[] big = TracerTests.Bytes(words);
            byte[] little = new byte[big.Length], v64 = new byte[big.Length];
            for (int i = 0; i < big.Length; i++)
            {
                // i ^ 3 reverses each group of four bytes and i ^ 1 swaps each pair, giving the
                // two other orders of the same image. For example, byte 0 of little is byte 3 of
                // big.
                little[i] = big[i ^ 3];
                v64[i] = big[i ^ 1];
            }

            List<string> seen = new List<string>();
            foreach (byte[] image in new[] { big, little, v64 })
            {
                string path = Write(image);
                ROM rom = new ROM(path);
                uint[] crc = new CrcCalculator().CalcN64Crc(rom);
                // The words read and the checksum must come out the same for every byte order, so
                // the three strings are compared afterwards.
                seen.Add(string.Format("{0:X8} {1:X8} {2:X8} {3:X8}", rom.ReadWord(0), rom.ReadWord(0x1234), crc[0], crc[1]));
                // Setting CRC1 writes through to the file: the reopened ROM reads the new value,
                // and the other words are unchanged.
                rom.Header.CRC1 = 0x12345678;
                rom.Close();
                rom = new ROM(path);
                Assert.Equal(0x12345678u, rom.Header.CRC1);
                Assert.Equal(words[0x1234 / 4], rom.ReadWord(0x1234));
                rom.Close();
                File.Delete(path);
            }

            // Only the first 17 characters, the two words, are known in advance; the checksums are
            // only required to agree across orders.
            Assert.Equal(string.Format("80371240 {0:X8}", words[0x1234 / 4]), seen[0].Substring(0, 17));
            Assert.Equal(new[] { seen[0], seen[0] }, seen.Skip(1));
            string notRom = Write(new byte[0x1000]);
            // A file of zeros is not accepted as a ROM.
            Assert.Throws<Exception>(() => new ROM(notRom));
        }

        [Fact]
        public void Overlay_ReadsSectionsAndRelocations()
        {
            string path = Write(TracerTests.Bytes(
                0x3C018001, // 00 lui $at, 0x8001
                0x8C280004, // 04 lw $t0, 4($at)
                0x3C048001, // 08 lui $a0, 0x8001
                0x2484FFF0, // 0C addiu $a0, $a0, -16
                0x0C000008, // 10 jal 0x80000020
                0xAC280008, // 14 sw $t0, 8($at)
                0x03E00008, 0,
                0x80000010, 0, 0, 0, // .data
                // The trailer: the section sizes, seven entries and the distance back to the sizes.
                0x20, 0x10, 0, 0x10, 7,
                0x45000000, 0x46000004, 0x45000008, 0x4600000C, 0x44000010, 0x46000014, 0x82000000,
                0x34));

            // Sections follow one another from the load address, with sizes from the trailer: text
            // 0x20, data 0x10, rodata 0 and bss 0x10.
            Overlay ovl = new Overlay(path, 0x80000000);
            File.Delete(path);

            Assert.Equal(new[] { ".text 80000000 80000020", ".data 80000020 80000030", ".rodata 80000030 80000030", ".bss 80000030 80000040" },
                ovl.Sections.Select(s => string.Format("{0} {1:X8} {2:X8}", s.Name, s.AddressStart, s.AddressEnd)));
            // Each HI16 and LO16 pair gets the full target: 0x80010000 + 4 = 0x80010004 and
            // 0x80010000 - 16 = 0x8000FFF0. The lui at 0x00 serves both the lw and the sw, so it
            // appears twice, once with 0x80010008.
            Assert.Equal(new[] { "R_MIPS_HI16 80000000 80010004", "R_MIPS_LO16 80000004 80010004", "R_MIPS_HI16 80000008 8000FFF0", "R_MIPS_LO16 8000000C 8000FFF0",
                    "R_MIPS_26 80000010 80000020", "R_MIPS_HI16 80000000 80010008", "R_MIPS_LO16 80000014 80010008", "R_MIPS_32 80000020 80000010" },
                ovl.Relocations.Select(r => string.Format("{0} {1:X8} {2:X8}", r, r.Location, r.Target)));
        }

        /// <summary>
        /// Two games separated by a blank line; each cheat has a name, its numbered code lines and
        /// a count.
        /// </summary>
        private const string CheatList =
            "[Game One.Cheats]\nNumCheats=2\n" +
            "CheatName0=Infinite Lives\nCheatName0Code0=80012345 0009\nCheatName0Count=1\n" +
            "CheatName1=Max Gold\nCheatName1Code0=81023456 FFFF\nCheatName1Code1=81023458 00FF\nCheatName1Count=2\n\n" +
            "[Game Two.Cheats]\nNumCheats=1\n" +
            "CheatName0=Moon Jump\nCheatName0Code0=D0123456 0020\nCheatName0Count=1\n";

        [Fact]
        public void CheatFiles_AreReadWrittenAndChanged()
        {
            string path = Write(CheatList);
            Nemu nemu = new Nemu(path);
            nemu.WriteToIni();
            // Writing and reloading must give back the same games, cheats and codes, in file
            // order.
            nemu.Reload();

            Assert.Equal(new[] { "Game One.Cheats: Infinite Lives(80012345 0009) Max Gold(81023456 FFFF,81023458 00FF)", "Game Two.Cheats: Moon Jump(D0123456 0020)" },
                nemu.Games.Values.Select(g => g.Name + ": " + string.Join(" ", g.Cheats.Values.Select(c => c.Name + "(" + string.Join(",", c.Codes) + ")"))));
            // A shorter file replaces the longer one whole.
            nemu.Games.Remove("Game Two.Cheats");
            nemu.WriteToIni();
            nemu.Reload();
            Assert.Equal(new[] { "Game One.Cheats" }, nemu.Games.Keys);

            // NemuCheat reads the same file another way and looks up a game by its name without
            // the .Cheats suffix.
            NemuCheat.Game game = new NemuCheat(path).GetGame("Game One");
            NemuCheat.Cheat gold = game.GetCheat("Max Gold");
            gold.Name = "Lots of Gold";
            // After a rename, GetCheat finds the same object under the new name.
            Assert.Same(gold, game.GetCheat("Lots of Gold"));
            Assert.Equal(new[] { "Infinite Lives", "Lots of Gold" }, game.GetCheats().Select(c => c.Name).OrderBy(n => n));
            File.Delete(path);

            path = Write("; a comment\n# another\nkey = a=b\n[Section]\nx=1\n");
            Ini ini = new Ini(path);
            File.Delete(path);
            ini.AddKey("Section", "y", "2");
            // Comment lines are dropped, a key keeps everything after its first equals sign with
            // the spaces trimmed, and AddKey appends to the section.
            Assert.Equal(new[] { "key=a=b", "[Section]", "x=1", "y=2" }, ini.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static GamesharkCode[] Codes(params string[] lines)
        {
            return lines.Select(l => new GamesharkCode(l)).ToArray();
        }

        [Fact]
        public void GamesharkCodes_AreCompressedAndExpanded()
        {
            string[] codes = { "80100000 0001", "80100002 0002", "80100004 0003", "80100006 0004", "80200000 0005", "80300010 0100" };

            // The input is reversed, so the expected result shows the output comes in address
            // order whatever the input order.
            List<GamesharkCode> optimized = GamesharkCode.Optimize(Codes(codes.Reverse().ToArray()));

            // Four writes two bytes apart with values 1 to 4 become one 5000 line, giving count 4,
            // address step 2 and value step 1, followed by the first write. Writes that stand
            // alone stay as they are.
            Assert.Equal(new[] { "50000402 0001", "80100000 0001", "80200000 0005", "80300010 0100" }, optimized.Select(c => c.ToString()));
            Assert.Equal(codes, GamesharkCode.Expand(optimized.ToArray()).Select(c => c.ToString()));
            // Three writes of 00FF at offsets 0, 4 and 8, given out of order, become count 3,
            // address step 4 and value step 0.
            Assert.Equal(new[] { "50000304 0000", "80100000 00FF" },
                GamesharkCode.OptimizeBoth(Codes("80100008 00FF", "80100000 00FF", "80100004 00FF")).Select(c => c.ToString()));
        }
    }
}

/*
 * Turns a stream of instructions into fingerprints. Segregator splits the stream into function
 * ranges starting from the entry point, and each range is trimmed, copied, normalised by the
 * Neutralizer, written out as big-endian bytes and hashed with MD5. The lower-case hex hash keys
 * the FingerprintManager, so functions whose normalised code is identical share one Fingerprint
 * that lists every start address as a name.
 */
namespace SYRIRIA.MIPS.Fingerprints
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using SYRIRIA.MIPS.ISA;
    using SYRIRIA.MIPS.FunctionSegregator;
    using SYRIRIA.MIPS.PdcNeutralizer;

    /// <summary>
    /// Generates function fingerprints from a stream of instructions.
    /// </summary>
    public class Generator
    {
        /// <summary>
        /// One Neutralizer serves every range, and SetInput must come before each Neutralize call.
        /// </summary>
        Neutralizer _neut = new Neutralizer();

        /// <summary>
        /// Splits the instructions into functions and fingerprints each of them.
        /// <returns>A manager holding the fingerprints, keyed by hash.</returns>
        /// </summary>
        public FingerprintManager CreateManager(uint entry_point, List<Instruction> instructions)
        {
            FingerprintManager manager = new FingerprintManager();
            Segregator segregator = new Segregator(entry_point, instructions);
            List<Segregator.FunctionRange> ranges = segregator.Segregate();

            foreach (Segregator.FunctionRange range in ranges)
            {
                Fingerprint fp = new Fingerprint();
                // Names are start addresses, e.g. a range at 0x80000400 is named 0x80000400.
                string name = String.Format("0x{0:X8}", range.Start);

                // strip trailing zero words
                for (int i = range.Stream.Count - 1; i >= 0; i--)
                {
                    // Removes zero words from the end in place, so a range ending 0x12345678, 0, 0
                    // keeps the nonzero word and an all-zero range ends up empty; zeros inside the
                    // range stay.
                    if (range.Stream[i].Word != 0)
                    {
                        break;
                    }
                    range.Stream.RemoveAt(i);
                }

                fp.OriginalInstructions = new List<Instruction>(range.Stream.Count);
                foreach (Instruction ins in range.Stream)
                {
                    // New Instruction objects are built from the words, so the stored originals
                    // are separate objects from those passed to the neutralizer.
                    fp.OriginalInstructions.Add(new Instruction(ins.Word));
                }

                _neut.SetInput(range.Stream);
                Neutralizer.NeutralizerOutput output = _neut.Neutralize();
                List<Instruction> neutral = output.Instructions;

                // big-endian byte image of the neutralized code
                int pos = 0;
                // Uses four bytes per word, most significant first: 0x12345678 becomes 12 34 56
                // 78.
                byte[] image = new byte[neutral.Count * 4];
                foreach (Instruction ins in neutral)
                {
                    image[pos] = (byte)(ins.Word >> 24);
                    image[pos + 1] = (byte)(ins.Word >> 16);
                    image[pos + 2] = (byte)(ins.Word >> 8);
                    image[pos + 3] = (byte)ins.Word;
                    pos += 4;
                }

                byte[] hash = MD5.Create().ComputeHash(image);
                string md5 = "";
                foreach (byte b in hash)
                {
                    // Two lower-case hex digits per byte give a 32-character key; an empty range
                    // still hashes, to the MD5 of no bytes.
                    md5 += String.Format("{0:x2}", b);
                }

                if (manager.Fingerprints.ContainsKey(md5))
                {
                    // When a hash repeats, only the name is added, and this range's Fingerprint,
                    // with its original instructions, is dropped.
                    manager.Fingerprints[md5].Names.Add(name);
                }
                else
                {
                    // Length is in bytes, four per normalised instruction.
                    fp.Length = neutral.Count * 4;
                    fp.Instructions = neutral.ToArray();
                    fp.Masks = output.Masks;
                    fp.Md5 = md5;
                    fp.Names.Add(name);
                    manager.Fingerprints.Add(fp.Md5, fp);
                }
            }
            return manager;
        }
    } // class Generator
} // namespace SYRIRIA.MIPS.Fingerprints

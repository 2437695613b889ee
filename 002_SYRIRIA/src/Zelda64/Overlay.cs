/*
 * Loads an overlay file into memory and rebuilds its sections and relocations from the trailer at
 * its end, treating the file as loaded at the entry point. The last word of the file is the
 * distance back from the end to a table of four section sizes and an entry count, followed by that
 * many packed entry words. Sections are placed back to back from the entry point, and each entry
 * is decoded against them into Relocation objects. GetWord reads big-endian words by virtual
 * address, so the constructor turns every file offset into EntryPoint plus offset before reading.
 */
namespace SYRIRIA.Zelda64
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SYRIRIA.MIPS;
    using SYRIRIA.MIPS.ISA;
    using SYRIRIA.Elf;

    public class Overlay
    {
        // file data
        private Section[] _sections;
        private byte[] _data;
        private List<Relocation> _relocations;

        uint _entry_point;

        public uint EntryPoint
        {
            get { return _entry_point; }
            set { _entry_point = value; }
        }

        // Reads a big-endian word at a virtual address.
        public uint GetWord(uint address)
        {
            // BitConverter reads in host byte order, which is little-endian on the usual .NET
            // Framework hosts, and the swap below reverses it: bytes 12 34 56 78 read as
            // 0x78563412 and come out as 0x12345678.
            uint tmp = BitConverter.ToUInt32(_data, (int)(address - EntryPoint));
            return ((tmp >> 24) & (0xFF)) | // move byte 3 to byte 0
                   ((tmp << 8) & (0xFF0000)) | // move byte 1 to byte 2
                   ((tmp >> 8) & (0xFF00)) | // move byte 2 to byte 1
                   ((tmp << 24) & (0xFF000000)); // byte 0 to byte 3;
        }

        public uint GetAbsoluteOffset(uint vaddr)
        {
            // Gives the file offset of a virtual address, e.g. 0x80800010 with entry point
            // 0x80800000 gives 0x10; addresses below the entry point wrap around.
            return vaddr - EntryPoint;
        }

        public Section[] Sections
        {
            get { return _sections; }
        }
        public byte[] Data
        {
            get { return _data; }
        }

        // Relocations generated from the stloader info segment.
        public Relocation[] Relocations
        {
            // Each call copies the list into a new array.
            get { return _relocations.ToArray(); }
        }

        // With information from the final 5 words of an ST overlay file, 
        // the overlay is reformatted to clearly spread out each section in memory.
        public Overlay(string file, uint ep)
        {
            const int size_of_sections = 4;         // text, data, rodata, bss
            // Holds the four section sizes followed by the entry count, read from the trailer
            // table.
            uint[] _herctable = new uint[size_of_sections + 1];
            // Both arrays are indexed by register number 0-31 and hold the pending HI16 value and
            // its address for each register.
            uint[] hi_16_value = new uint[32];
            uint[] hi_16_address = new uint[32];
            uint _offset = ep, _symtabhdr;

            _sections = new Section[4];
            _relocations = new List<Relocation>();
            _entry_point = ep;

            _data = File.ReadAllBytes(file);
            // Example: a 0x1000-byte file whose last word is 0x40 has its table at file offset
            // 0xFC0, the sizes at 0xFC0-0xFCC, the count at 0xFD0 and the entries from 0xFD4.
            _symtabhdr = GetWord((uint)((long)EntryPoint + _data.Length - 4));  // Get the offset of the symtab header

            for (int i = 0; i < size_of_sections + 1; i++)
            {
                _herctable[i] = GetWord((uint)((long)EntryPoint + (_data.Length - (long)_symtabhdr) + (i * 4)));
            }
            // This is the entry count; the entry words start 20 bytes into the table, right after
            // these five words.
            uint symcount = _herctable[size_of_sections];

            // Sections are contiguous: with entry point 0x80800000 and a 0x400-byte .text, .data
            // starts at 0x80800400, and so on; .bss gets an address range even though the file
            // holds no bytes for it.
            _sections[0] = new Section(".text", _offset, _herctable[0]);
            _offset += _herctable[0];

            _sections[1] = new Section(".data", _offset, _herctable[1]);
            _offset += _herctable[1];

            _sections[2] = new Section(".rodata", _offset, _herctable[2]);
            _offset += _herctable[2];

            _sections[3] = new Section(".bss", _offset, _herctable[3]);
            _offset += _herctable[3];

            // Loop through symbol table entries in the STL info section.
            for (int i = 0; i < symcount; i++)
            {
                uint symraw = GetWord((uint)((long)EntryPoint + _data.Length - _symtabhdr + 20 + (i*4)));
                // Bits 31-30 pick the section counting from 1 (1 is .text, up to 3 for .rodata),
                // bits 28-24 hold the type and bits 23-0 the offset into that section; e.g.
                // 0x45000010 is type 5 at .text start + 0x10. A section field of 0 gives index -1
                // and throws.
                uint sym = _sections[(symraw >> 30) - 1].AddressStart + (symraw & 0x00FFFFFF);
                uint fixup = (symraw >> 24) & 31;   // gets the internal relocation type
                // The word at the patched location is decoded so that its fields give the value
                // being relocated.
                Instruction w = new Instruction(GetWord(sym));

                if (fixup == ABI.Relocations.R_MIPS_HI16)
                {
                    // HI16 only records the upper half it loads (the immediate shifted left 16, as
                    // LUI does) and its location under the instruction's RT register; nothing is
                    // emitted until the matching LO16.
                    hi_16_value[w.RT] = w.Immediate << 16;
                    hi_16_address[w.RT] = sym;
                }
                else if (fixup == ABI.Relocations.R_MIPS_LO16 && hi_16_value[w.RS] != 0)
                {
                    // The LO16 is paired through its base or source register (RS), which holds
                    // what the LUI loaded. The LO16 immediate is sign-extended before adding, so
                    // 0xFFF0 adds -16, and the pair is emitted with the sum as both targets; the
                    // stored upper half stays for further LO16s off the same LUI. A LO16 whose
                    // register has no non-zero stored value emits nothing.
                    uint target = hi_16_value[w.RS] + (uint)(short)w.Immediate;
                    Relocation hi16 = new Relocation(ABI.Relocations.R_MIPS_HI16, hi_16_address[w.RS], target);
                    Relocation lo16 = new Relocation(ABI.Relocations.R_MIPS_LO16, sym, target);
                    _relocations.Add(hi16);
                    _relocations.Add(lo16);
                }
                else if (fixup == ABI.Relocations.R_MIPS_26)
                {
                    // The jump's Target field with the top bit set becomes the relocation target.
                    Relocation j = new Relocation(fixup, sym, w.Target | 0x80000000);
                    _relocations.Add(j);
                }
                else if (fixup == ABI.Relocations.R_MIPS_32)
                {
                    // For a plain 32-bit word the target is the stored word itself; any other type
                    // number is skipped.
                    Relocation word = new Relocation(fixup, sym, w.Word);
                    _relocations.Add(word);
                }
            }
        } // constructor Overlay
    } // class Overlay
} // namespace SYRIRIA.Zelda64

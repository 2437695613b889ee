/*
 * Describes one named region of a binary by start address, end address and flags. Size is never
 * stored: it is derived as end minus start, so setting Size moves the end while the start stays
 * fixed.
 */
using System;

namespace SYRIRIA.Elf {
    public class Section {
        private string _name;
        private uint _start;
        private uint _end;
        private uint _flags;

        public string Name { get { return _name; } set { _name = value; } }
        public uint AddressStart { get { return _start; } set { _start = value; } }
        public uint AddressEnd { get { return _end; } set { _end = value; } }
        /// <summary>
        /// For example, start 0x80000400 with size 0x200 gives end 0x80000600, and setting Size to
        /// 0x100 afterwards moves the end to 0x80000500.
        /// </summary>
        public uint Size { get { return AddressEnd - AddressStart; } set { AddressEnd = AddressStart + value; } }
        public uint Flags { get { return _flags; } set { _flags = value; } }

        /// <summary>
        /// This constructor never sets Flags, so they stay zero.
        /// </summary>
        public Section(string name, uint address_start, uint size) {
            this.Name = name;
            this.AddressStart = address_start;
            this.AddressEnd = this.AddressStart + size;
        }

        public Section(string name, uint address_start, uint size, uint flags) {
            this.Name = name;
            this.AddressStart = address_start;
            this.AddressEnd = this.AddressStart + size;
            this.Flags = flags;
        }
    }
}

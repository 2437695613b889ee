/*
 * Models a symbol as an address, a name, a bit set of flags and an owning section, and collects
 * symbols in SymbolList. CompareTo orders symbols by address alone, so sorting a SymbolList puts
 * them in ascending address order. Each constructor fills only what it is given, and the
 * address-only form makes up a name from the address. FlagValues holds the single-bit constants
 * that make up Flags.
 */
namespace SYRIRIA.Elf
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Adds nothing to List&lt;Symbol&gt;; its Sort() uses Symbol.CompareTo, so entries end up in
    /// ascending Address order.
    /// </summary>
    public class SymbolList : List<Symbol>
    {
        public SymbolList() { }
    } // class SymbolList

	/// <summary>
	/// Represents a symbol.
	/// </summary>
    public class Symbol
        : IComparable
    {
        // Internal storage.
        uint _address;          // symbol address
        string _name;           // symbol name
        /// <summary>
        /// Bit set built from FlagValues constants; it is zero when the constructor used takes no
        /// flags.
        /// </summary>
        uint _flags;            // symbol fleags
        /// <summary>
        /// No constructor sets this, so it stays null until Section is assigned.
        /// </summary>
        Section _section;       // symbol section
        
        /// <summary>
        /// Compares two symbols.
        ///
        /// <returns>
        /// A signed integer of the first symbol relative to the other.
        /// </returns>
        /// </summary>
        public int CompareTo(object obj)
        {
            int ret = 0;
            if (obj is Symbol)
            {
                // Only addresses are compared, so two symbols with different names at one address
                // compare as equal (0).
                ret = this.Address.CompareTo(((Symbol)obj).Address);
            }
            else
            {
                // A null argument also lands here, because a null reference is not a Symbol.
                throw new ArgumentException("Object is not of type `Symbol`.");
            }
            return ret;
        }
        /// <summary>
        /// Gets or sets the address of this Symbol.
        /// </summary>
        public uint Address
        {
            get { return _address; }
            set { _address = value; }
        }
        /// <summary>
        /// Gets or sets the name of this Symbol.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Gets or sets the flags of this Symbol.
        /// </summary>
        public uint Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }
        /// <summary>
        /// Gets or sets the ELF Section for this Symbol.
        /// </summary>
        public Section Section
        {
            get { return _section; }
            set { _section = value; }
        }

        /// <summary>
        /// Creates a new instance of the Symbol class.
        /// </summary>
        public Symbol(uint address, string name, uint flags)
        {
            this.Address = address;
            this.Name = name;
            this.Flags = flags;
        }
        /// <summary>
        /// Creates a new instance of the Symbol class.
        /// </summary>
        public Symbol(uint address, string name)
        {
            // This constructor leaves Flags at 0.
            this.Address = address;
            this.Name = name;
        }
        /// <summary>
        /// Creates a new instance of the Symbol class.
        /// </summary>
        public Symbol(uint address)
        {
            this.Address = address;
            // The name is data_ plus the address as eight upper-case hex digits, e.g. 0x80001A00
            // gives data_80001A00.
            this.Name = String.Format("data_{0:X8}", address);
        }

        /// <summary>
        /// Contains flag values for a symbol.
        /// </summary>
        public static class FlagValues
        {
            /// <summary>
            /// Each value is a distinct bit, so they combine with OR; a global function has flags
            /// 0x5.
            /// </summary>
            public const uint IsGlobal = 0x00000001;
            public const uint NoOverride = 0x00000002;
            public const uint IsFunction = 0x00000004;
            public const uint IsAuto = 0x00000008;
            public const uint IsExternal = 0x00000010;
        } // static FlagValues
    } // class Symbol
} // namespace SYRIRIA.Elf

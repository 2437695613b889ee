/*
 * Describes one relocation: a type number, the address of the word to patch, and either a symbol
 * name or an already resolved target address, depending on which constructor built it. The overlay
 * reader builds the target form. ToString gives only the type's name, using the same numbers as
 * ABI.Relocations.
 */
namespace SYRIRIA.Elf
{
    using SYRIRIA.MIPS;

    /// <summary>
    /// Represents an ELF section relocation. (.rel or .rela sections)
    /// </summary>
    public class Relocation
    {
        // .. relocation type
        uint _type;     // internal relocation type

        // .. relocation data
        uint _location; // location of data to change
        /// <summary>
        /// Stays 0 when the symbol-name constructor is used.
        /// </summary>
        uint _target;   // target address
        /// <summary>
        /// Stays null when the target-address constructor is used.
        /// </summary>
        string _symbol; // symbol name

        /// <summary>
        /// Gets or sets the relocation type.
        /// </summary>
        public uint Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Gets or sets the location of the data to change.
        /// </summary>
        public uint Location
        {
            get { return _location; }
            set { _location = value; }
        }
        /// <summary>
        /// Gets or sets the name of the symbol to apply.
        /// </summary>
        public string Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }
        /// <summary>
        /// Gets or sets the target address for the relocation.
        /// </summary>
        public uint Target
        {
            get { return _target; }
            set { _target = value; }
        }
        /// <summary>
        /// Gets a string reprensentation of the relocation type.
        /// <returns>
        /// A string reprensentation of the relocation type.
        /// </returns>
        /// </summary>
        public override string ToString()
        {
            // Unknown type numbers, including 0, map to (undefined); the location and target are
            // not part of the text.
            switch (Type)
            {
                case ABI.Relocations.R_MIPS_32: return "R_MIPS_32";
                case ABI.Relocations.R_MIPS_HI16: return "R_MIPS_HI16";
                case ABI.Relocations.R_MIPS_LO16: return "R_MIPS_LO16";
                case ABI.Relocations.R_MIPS_26: return "R_MIPS_26";
                default: return "(undefined)";
            }
        }
        /// <summary>
        /// Initializes a new instance of the Relocation class.
        /// </summary>
        public Relocation(uint type, uint location, string symbol)
        {
            // Use this form when the relocation refers to a symbol by name; Target is left unset.
            this.Type = type;
            this.Location = location;
            this.Symbol = symbol;
        }
        /// <summary>
        /// Initializes a new instance of the Relocation class.
        /// </summary>
        public Relocation(uint type, uint location, uint target)
        {
            // Use this form when the value the patch should produce is already known, as the
            // overlay reader does.
            this.Type = type;
            this.Location = location;
            this.Target = target;
        }
    } // class Relocation
} // namespace SYRIRIA.Elf

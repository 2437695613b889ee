/*
 * Holds MIPS ABI constants; the nested Relocations class gives the numeric relocation types that
 * Relocation.ToString names and the overlay reader emits.
 */
namespace SYRIRIA.MIPS
{
    /// <summary>
    /// A class with methods that handle the difference in the MIPS ABIs.
    /// </summary>
    public class ABI
    {
        public ABI()
        {
        }

        /// <summary>
        /// GNU assembler relocation types.
        /// </summary>
        public class Relocations
        {
            /// <summary>
            /// These are the standard ELF MIPS type numbers, compared directly with
            /// Relocation.Type.
            /// </summary>
            public const uint R_MIPS_32 = 2;
            public const uint R_MIPS_26 = 4;
            public const uint R_MIPS_HI16 = 5;
            public const uint R_MIPS_LO16 = 6;
        } // class Relocations
    } // class ABI
} // namespace SYRIRIA.MIPS

using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Tracer
{
    /// <summary>
    /// How an instruction touches a register; Implicit covers registers used without being named in
    /// the operands.
    /// </summary>
    public enum RegUse
    {
        Undefined, Read, Write, Implicit
    }

    /// <summary>
    /// Calling-convention role a tracer assigns to a register while following a function.
    /// </summary>
    public enum RegisterState
    {
        Undefined, // Undefined in the sense of being a control condition.
        Defined,  // They are defined by the function arguments, or the place
                  // where the function was called from.
        Usable,   // Usable are local variables, general storage that doesn't
                  // have the convention for preservation.
        MustBePreserved,  // Mustn't be destructed and restored pre-function
                          // return.
        Keep // Keep are registers that must be persistent and accessible
             // between all function calls. This normally includes: FP (if
             // used), GP and SP.
    }
}

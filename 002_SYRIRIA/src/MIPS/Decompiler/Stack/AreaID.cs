/*
 * Numbers the five areas of a stack frame from 0 for outgoing arguments to 4 for incoming
 * arguments.
 */
namespace SYRIRIA.MIPS.Decompiler.Stack
{
    /// <summary>
    /// Identifies an area of a stack frame.
    /// </summary>
    internal enum AreaID
    {
        OutgoingArguments = 0,
        Local = 1,
        RegisterSave = 2,
        ReturnAddress = 3,
        IncomingArguments = 4
    } // enum AreaID
} // namespace SYRIRIA.MIPS.Decompiler.Stack

/*
 * Declares the contract for an item placed in a stack frame: its size in bytes, its offset from
 * the frame start, and any attached data.
 */
namespace SYRIRIA.MIPS.Decompiler.Stack
{
    interface IEntity
    {
        /// <summary>
        /// Gets the size of the entity in octets.
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Gets the offset of the the entity from the start of the frame.
        /// </summary>
        int Offset { get; }

        /// <summary>
        /// Gets or sets arbitrary data attached to the entity.
        /// </summary>
        object Data { get; set; }
    } // interface IEntity
} // namespace SYRIRIA.MIPS.Decompiler.Stack

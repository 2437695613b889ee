/*
 * Defines the exception StackBuilder throws for an out-of-range stack access; it carries the
 * builder, the area and the offset so a handler can see which access failed.
 */
namespace SYRIRIA.MIPS.Decompiler.Stack
{
    using System;

    /// <summary>
    /// An exception thrown when a stack access falls outside of the bounds of its frame area.
    /// </summary>
    internal class StackAreaBoundsViolation : ApplicationException
    {
        AreaID _id;
        int _offset;
        StackBuilder _stack;

        public AreaID ID
        {
            get { return _id; }
        }
        public int Offset
        {
            get { return _offset; }
        }
        public StackBuilder Stack
        {
            get { return _stack; }
        }

        /// <summary>
        /// The message goes to the base class, so Message reports it as usual.
        /// </summary>
        public StackAreaBoundsViolation(StackBuilder stack, AreaID id, int offset, string message)
            : base(message)
        {
            _id = id;
            _offset = offset;
            _stack = stack;
        }
    } // class StackAreaBoundsViolation
} // namespace SYRIRIA.MIPS.Decompiler.Stack

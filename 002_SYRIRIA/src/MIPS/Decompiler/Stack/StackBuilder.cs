/*
 * Lays out one stack frame as five FrameArea objects, one per AreaID, all created in the
 * constructor so every lookup in _areas succeeds. SetStackSize records the frame size and moves
 * the incoming-arguments area, which lies above the frame, to that offset. Call it before
 * NoteStackAccess, because while the size is still 0 any positive offset outside incoming
 * arguments throws. Each noted access becomes a 4-byte entity in its area.
 */
namespace SYRIRIA.MIPS.Decompiler.Stack
{
    using System.Collections.Generic;

    /// <summary>
    /// Builds the layout of a stack frame from the stack accesses of a function.
    /// </summary>
    internal class StackBuilder
    {
        int _size;      // stack frame size
        Dictionary<AreaID, FrameArea> _areas = new Dictionary<AreaID, FrameArea>();

        /// <summary>
        /// Gets the areas of the frame.
        /// </summary>
        public Dictionary<AreaID, FrameArea> FrameAreas
        {
            get { return _areas; }
        }

        /// <summary>
        /// Sets the size of the stack frame.
        /// </summary>
        public void SetStackSize(int size)
        {
            _size = size;
            _areas[AreaID.IncomingArguments].Offset = size;
        }
        /// <summary>
        /// Records an access to the stack in a specified area.
        /// </summary>
        public void NoteStackAccess(AreaID id, int offset)
        {
            // Offsets up to and including the size pass: with size 0x20, a Local access at 0x20 is
            // kept, a Local access at 0x24 throws, and an IncomingArguments access at 0x24 is
            // kept.
            if (id != AreaID.IncomingArguments && offset > _size)
            {
                throw new StackAreaBoundsViolation(this, id, offset, "Stack access to parent frame in area that is not for incoming arguments.");
            }
            // Every access is recorded as 4 bytes with no data, whatever its real width.
            _areas[id].AddEntity(new Entity(offset, 4, null));
        }

        /// <summary>
        /// Creates a new instance of the StackBuilder class.
        /// </summary>
        public StackBuilder()
        {
            List<FrameArea> areas = new List<FrameArea>()
            {
                new FrameArea(this, AreaID.OutgoingArguments, "Outgoing arguments"),
                new FrameArea(this, AreaID.Local, "Locals/temporaries"),
                new FrameArea(this, AreaID.RegisterSave, "Register save"),
                new FrameArea(this, AreaID.ReturnAddress, "Return address"),
                new FrameArea(this, AreaID.IncomingArguments, "Incoming arguments")
            };
            foreach (FrameArea area in areas)
            {
                _areas[area.ID] = area;
            }
        }
    } // class StackBuilder
} // namespace SYRIRIA.MIPS.Decompiler.Stack

/*
 * Wraps one element of a block, either an Instruction or a nested Block, in a single object type.
 * IsInstruction and IsBlock test the wrapped object's runtime type, and the typed accessors cast
 * it and throw InvalidCastException when it holds the other kind, so check before casting.
 */
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Decompiler.CFlowAnalyzer
{
    public class BlockEntity
    {
        object _entity;

        public object Entity
        {
            get { return _entity; }
        }
        public bool IsInstruction
        {
            get { return _entity is Instruction; }
        }
        public bool IsBlock
        {
            get { return _entity is Block; }
        }
        public Instruction EntityInstruction
        {
            get { return (Instruction)_entity; }
        }
        public Block EntityBlock
        {
            get { return (Block)_entity; }
        }

        public override string ToString()
        {
            if (_entity is Instruction)
                return "Instruction";
            if (_entity is Block)
                return "{Block}";
            // Anything that is neither kind falls back to the type name.
            return base.ToString();
        }

        public BlockEntity(object e)
        {
            _entity = e;
        }
    }
}

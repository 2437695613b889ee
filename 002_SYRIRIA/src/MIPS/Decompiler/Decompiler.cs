namespace SYRIRIA.MIPS.Decompiler
{
    // Controller class to decompile MIPS machine code.
    internal class Decompiler
    {
        public Decompiler()
        {
            
        }
    } // class Decompiler
} // namespace SYRIRIA.MIPS.Decompiler

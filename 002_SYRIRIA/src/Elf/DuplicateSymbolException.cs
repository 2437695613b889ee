/*
 * Defines an exception that carries a duplicated symbol's name in a public field.
 */
using System;

namespace SYRIRIA.Elf
{
    public class DuplicateSymbolException : Exception
    {
        public string SymbolName;

        public DuplicateSymbolException(string name)
        {
            SymbolName = name;
        }
    }
}

/*
 * Carries a symbol name in a public field; the message stays the default one.
 */
using System;

namespace SYRIRIA.Elf
{
	public class DuplicateSymbolException : Exception
	{
		public string SymbolName;
		public DuplicateSymbolException (string name)
		{
			this.SymbolName = name;
		}
	}
}

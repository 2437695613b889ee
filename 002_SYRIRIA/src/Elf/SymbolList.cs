/*
 * A List of Symbol with no added members beyond an empty constructor.
 */
using System.Collections.Generic;

namespace SYRIRIA.Elf
{
	public class SymbolList : List<Symbol>
	{

		public SymbolList ()
		{
		}
	}
}

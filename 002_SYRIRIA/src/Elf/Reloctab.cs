/*
 * A plain Dictionary from uint keys to Relocation entries, adding no behaviour of its own.
 */
using System.Collections.Generic;

namespace SYRIRIA.Elf
{
	public class Reloctab : Dictionary<uint,Relocation>
	{
		public Reloctab () : base()
		{
		}
	}
}

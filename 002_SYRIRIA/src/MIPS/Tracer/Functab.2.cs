/*
 * Maps each start address to its Function; Add and Remove lock the table, and Add replaces an
 * existing entry.
 */
using System.Collections.Generic;

namespace SYRIRIA.MIPS.Tracer
{
	public class Functab : Dictionary<uint,Function>
	{
		public void Add(Function f)
		{
			lock(this) this[f.AddressStart] = f;
		}
		
		public void Remove(Function f)
		{
			lock (this) base.Remove(f.AddressStart);
		}
	}
}

/*
 * Stores tracer hints keyed by address, so adding a hint replaces any earlier hint at the same
 * address.
 */
using System.Collections.Generic;

namespace SYRIRIA.MIPS.Tracer
{
	internal class Hinttab : Dictionary<uint, Hint>
	{
		public void Add(Hint h)
		{
			this[h.Address] = h;
		}

		public void Remove(Hint h)
		{
			base.Remove(h.Address);
		}
	}
}

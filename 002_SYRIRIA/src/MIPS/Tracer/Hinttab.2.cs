using System.Collections.Generic;

namespace SYRIRIA.MIPS.Tracer
{
	/// <summary>
	/// A dictionary of hints.
	/// </summary>
	class Hinttab : Dictionary<uint,Hint>
	{
		/// <summary>
		/// Add a hint to the collection.
		/// </summary>
		public new  void Add(Hint h)
		{
			// Keyed by address, so a later hint replaces an earlier one at the same address.
			this[h.Address] = h;
		}
		
		/// <summary>
		/// Remove a hint from the collection.
		/// </summary>
		public new  void Remove(Hint h)
		{
			// Removes by address, whatever hint is stored there.
			this.Remove(h.Address);
		}
		
	}

}

using System;
using System.Collections.Generic;
using System.Linq;

namespace SYRIRIA.Elf
{
	/// <summary>
	/// A list of sections.
	/// </summary>
	class Sectab:
		List<Section>
	{
		/// <summary>
		/// Adds an existing section to the end of the Section table.
		/// </summary>
		public new void Add(Section s)
		{
			// Only the last section is checked, so sections must be added in ascending address
			// order. Ends are exclusive: a section may start exactly where the previous one ends.
			if (Count > 0 && this[Count - 1].AddressEnd > s.AddressStart)
			{
				throw new Exception("Overlapping section entires.");
			}
			base.Add(s);
		}
		/// <summary>
		/// Removes a specific section from the Section table.
		/// </summary>
		/// <param name="s">Section to remove</param>
		public new void Remove(Section s)
		{
			base.Remove(s);
		}

		/// <summary>
		/// Gets a section, based on where its located.
		/// </summary>
		/// <param name="addr">Address inside section.</param>
		public Section FromAddress(uint addr)
		{
			foreach (Section s in this)
			{
				// The range is half-open: start inclusive, end exclusive. The first match is
				// returned, and null if no section holds the address.
				if (s.AddressStart <= addr && s.AddressEnd > addr)
				{
					return s;
				}
			}
			return null;
		}
	}
}

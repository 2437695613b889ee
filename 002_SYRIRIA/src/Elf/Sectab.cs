/*
 * Keeps sections in a list that must grow in ascending address order: Add throws when the new
 * section starts before the end of the last one, and FromAddress scans the list for the section
 * holding an address. Both methods hide the List members with new, so the check only runs when
 * they are called through a Sectab reference.
 */
namespace SYRIRIA.Elf
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a section table.
    /// </summary>
    class Sectab : List<Section>
    {
        /// <summary>
        /// Adds a new section to the Sectab.
        /// <param name="s">The section to add.</param>
        /// </summary>
        public new void Add(Section s)
        {
            // Ends are exclusive: if the last section ends at 0x80001000, a new one starting there
            // is accepted and one starting at 0x80000FFC throws.
            if (Count > 0 && this[Count - 1].AddressEnd > s.AddressStart)
            {
                throw new Exception("Overlapping section entires.");
            }
            base.Add(s);
        }
        /// <summary>
        /// Removes a section from the Sectab, if it exists.
        /// </summary>
        public new void Remove(Section s)
        {
            // Delegates to List.Remove, which finds the entry by Equals and does nothing when it
            // is absent.
            base.Remove(s);
        }
        /// <summary>
        /// Determines if a section contains an address.
        /// <param name="addr">The address to look for.</param>
        /// <returns>
        /// The section in which the address exists, or null, if the section was not found.
        /// </returns>
        /// </summary>
        public Section FromAddress(uint addr)
        {
            foreach (Section s in this)
            {
                // The range is half-open, with the start included and the end excluded, and the
                // first matching section in list order wins.
                if (s.AddressStart <= addr
                    && s.AddressEnd > addr)
                {
                    return s;
                }
            }
            return null;
        }
    } // class Sectab
} // namespace SYRIRIA.Elf

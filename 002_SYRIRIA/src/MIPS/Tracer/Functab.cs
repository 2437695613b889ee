/*
 * Keeps traced functions in a dictionary keyed by their start address, with Add and Remove
 * overloads that take the function itself and lock on the table while changing it.
 */
namespace SYRIRIA.MIPS.Tracer
{
    using System.Collections.Generic;
    using SYRIRIA.MIPS.Tracer;
    /// <summary>
    /// Represents a function table.
    /// </summary>
    public class Functab : Dictionary<uint, Function>
    {
        /// <summary>
        /// Adds a new function to the Functab.
        /// <param name="f">The function to add.</param>
        /// </summary>
        public void Add(Function f)
        {
            lock (this)
            {
                // The indexer overwrites, so adding a second function with the same start replaces
                // the first instead of throwing.
                base[f.AddressStart] = f;
            }
        }
        /// <summary>
        /// Removes a function from the Functab.
        /// </summary>
        public void Remove(Function f)
        {
            lock (this)
            {
                // Removal goes by start address, so any entry at that start is removed, even a
                // different object; a missing key does nothing.
                base.Remove(f.AddressStart);
            }
        }
    } // class Functab
} // namespace SYRIRIA.MIPS.Tracer

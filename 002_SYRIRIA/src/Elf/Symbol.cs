/*
 * Keeps symbols in two dictionaries, one keyed by name and one by address, which Add and Remove
 * update together. It also defines a relocation table keyed by address.
 */
using System;
using System.Collections.Generic;

namespace SYRIRIA.Elf
{
	public class Symtab
	{
		#region FIELDS
		private Dictionary<string, Symbol> _by_name = new Dictionary<string, Symbol>();
		private Dictionary<uint, Symbol> _by_address = new Dictionary<uint, Symbol>();
		private int _count = 0;
		#endregion
		#region PROPERTIES
		/// <summary>
		/// Dictionary indexer lookup, so an unknown address or name throws KeyNotFoundException
		/// instead of returning null.
		/// </summary>
		public Symbol GetByAddress(uint addr)
		{
			return _by_address[addr];
		}

		public Symbol GetByName(string name)
		{
			return _by_name[name];
		}

		/// <summary>
		/// Built from the address dictionary, so each address appears once; the array is a snapshot
		/// and later Add or Remove calls do not change it.
		/// </summary>
		public Symbol[] Symbols
		{
			get 
            {
                Symbol[] ret = new Symbol[_by_address.Count];
                _by_address.Values.CopyTo(ret, 0);
                return ret;
            }
		}

		#endregion


		/// <summary>
		/// A second symbol at an address already present is ignored. A new address with an existing
		/// name replaces the name entry but leaves the older address entry in place.
		/// </summary>
		public void Add(Symbol s)
		{
			if (_by_address.ContainsKey(s.Address)) return;

			_by_name[s.Name] = s;
			_by_address[s.Address] = s;
		}

		public void Remove(Symbol s)
		{
			_by_name.Remove(s.Name);
			_by_address.Remove(s.Address);
		}

		public int Count
		{
			get { return _count; }
			set { _count = value; }


		}

	}

    public class Reloctab : Dictionary<uint, Relocation>
    {
        public Reloctab()
        {
        }
    }
   
}

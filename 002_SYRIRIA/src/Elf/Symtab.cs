/*
 * Indexes Symbol objects by name and by address in two dictionaries that Add and Remove update
 * together; Symbols lists them from the address side.
 */
using System;
using System.Collections.Generic;

namespace SYRIRIA.Elf
{
	public class Symtab
	{
		private int _count;
		public Symbol GetByAddress(uint addr)
		{
			return _by_address[addr];
		}
		
		public Symbol GetByName(string name)
		{
			return _by_name[name];
		}
		
		public Symbol[] Symbols {
			get {
				Symbol[] r = new Symbol[_by_address.Count];
				_by_address.Values.CopyTo(r, 0);
				return r;
			}
		}
		
		public void Add(Symbol s)
		{
			// The first symbol at an address is kept and later ones there are ignored; a new
			// address that reuses a name replaces the name entry.
			if (_by_address.ContainsKey(s.Address))
				return;
			_by_name[s.Name] = s;
			_by_address[s.Address] = s;
		}
		
		public void Remove(Symbol s)
		{
			_by_name.Remove(s.Name);
			_by_address.Remove(s.Address);
		}
		
		/// <summary>
		/// Holds whatever was last assigned; Add and Remove do not touch it.
		/// </summary>
		public int Count {
			get {
				return _count;
			}
			set {
				_count = value;
			}
		}
		
		private Dictionary<string, Symbol> _by_name = new Dictionary<string, Symbol>();
		private Dictionary<uint, Symbol> _by_address = new Dictionary<uint, Symbol>();
	}
}

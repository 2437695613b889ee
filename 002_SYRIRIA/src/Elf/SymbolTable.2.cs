/*
 * Keeps each SymbolList reachable by address and by name; setting either indexer also files the
 * list under the other key, which it takes from the list's first element.
 */
using System.Collections.Generic;

namespace SYRIRIA.Elf
{
	public class SymbolTable
	{
		private Dictionary<uint, SymbolList> _by_address =
			new Dictionary<uint, SymbolList>();
		private Dictionary<string, SymbolList> _by_name =
			new Dictionary<string, SymbolList>();

		public SymbolList this[uint idx] {
			get {
				return _by_address[idx];
			}
			set {
				_by_address[idx] = value;
				_by_name[value[0].Name] = value;
			}
		}
		
		public SymbolList this[string idx] {
			get {
				return _by_name[idx];
			}
			set {
				_by_name[idx] = value;
				_by_address[value[0].Address] = value;
			}
		}
	}
}

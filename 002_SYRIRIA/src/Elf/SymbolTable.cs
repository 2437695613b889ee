/*
 * Indexes SymbolList objects both by address and by name through two dictionaries. Setting a list
 * through either indexer also files it under the key of its first symbol, so the two views stay in
 * step.
 */
using System.Collections.Generic;

namespace SYRIRIA.Elf
{
    public class SymbolTable
    {
        Dictionary<uint, SymbolList> _by_address = new Dictionary<uint,SymbolList>();
        Dictionary<string, SymbolList> _by_name = new Dictionary<string,SymbolList>();

        // return a SymbolList based off an address
        public SymbolList this[uint idx]
        {
            get { return _by_address[idx]; }
            // The list must hold at least one symbol, since value[0] supplies the other key;
            // reading a key that was never set throws KeyNotFoundException.
            set { _by_address[idx] = value; _by_name[value[0].Name] = value; }
        }

        // return a SymbolList based off of a name
        public SymbolList this[string idx]
        {
            get { return _by_name[idx]; }
            set { _by_name[idx] = value; _by_address[value[0].Address] = value; }
        }
    } // class SymbolTable
}

/*
 * A Cheat is a named list of GamesharkCode entries that sorts and hashes by its name alone;
 * CompareTo casts its argument, so comparing with a non-Cheat throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace SYRIRIA.Cheats
{	
	public class Cheat : IComparable
	{
		private string _name;
		
		public string Name {
			get {
				return _name;
			}
			
			set {
				_name = value;
			}
		}
		
		private List<GamesharkCode> _codes = new List<GamesharkCode>();
		
		public List<GamesharkCode> Codes {
			get {
				return _codes;
			}
			
			set {
				_codes = value;
			}
		}
		
		public override int GetHashCode()
		{
			return _name.GetHashCode();
		}
		
		public int CompareTo(object obj)
		{
			Cheat c = (Cheat)obj;
			return Name.CompareTo(c.Name);
		}
		
		public Cheat (string nom)
		{
			_name = nom;
		}
		
		public Cheat (string nom, GamesharkCode[] codes)
		{
			_name = nom;
			// The array is copied into a new list, whereas the List overload below keeps the
			// caller's list itself.
			_codes = new List<GamesharkCode>(codes);
		}
		
		public Cheat (string nom, List<GamesharkCode> codes)
		{
			_name = nom;
			_codes = codes;
		}
	}
}

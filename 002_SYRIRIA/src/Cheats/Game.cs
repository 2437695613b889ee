/*
 * A Game is a named dictionary of Cheat objects keyed by string, ordered and hashed by name;
 * reading its indexer throws KeyNotFoundException on a missing key, and setting it adds or
 * replaces.
 */
using System;
using System.Collections.Generic;

namespace SYRIRIA.Cheats
{
	public class Game : IComparable
	{
		private string _name;
		private Dictionary<string,Cheat> _cheats = new Dictionary<string, Cheat>();
		
		public Cheat this[string idx] {
			get {
				return this._cheats[idx];
			}
			set {
				this._cheats[idx] = value;
			}
		}
		
		public Dictionary<string,Cheat> Cheats {
			get {
				return _cheats;
			}
			
			set {
				_cheats = value;
			}
		}
		
		public string Name {
			get {
				return _name;
			}
			
			set {
				_name = value;
			}
		}
		
		public override int GetHashCode()
		{
			return _name.GetHashCode();
		}
		
		public override string ToString()
		{
			// Drops the last seven characters without checking that they are ".Cheats":
			// "Foo.Cheats" gives "Foo", and a seven-character name gives an empty string.
			if (Name.Length < (".Cheats").Length)
				return Name;
			return Name.Substring(0, Name.Length-(".Cheats").Length);
		}
		
		public int CompareTo(object obj)
		{
			Game g = (Game)obj;
			return Name.CompareTo(g.Name);
		}
		
		public Game (string nom)
		{
			_name = nom;
		}
	}
}

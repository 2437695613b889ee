/*
 * Reads an emulator cheat file in INI form and turns each named section into a Game holding
 * Cheats, each made of parsed Gameshark-style Code lines. The base Ini constructor parses the file
 * first, then this constructor builds one Game per section, skipping the nameless root one. A Game
 * scans its section's keys: a CheatName key starts a new Cheat and CheatName…Code keys add lines
 * to the latest one. Games are stored under their full section name, while GetGame and
 * AddGame(string) append ".Cheats" to the name they are given.
 */
using System.Collections.Generic;

using System.Text.RegularExpressions;

namespace SYRIRIA.FileFormats.N64
{
    public class NemuCheat : Ini
    {
        public class Code : GamesharkCode
        {
            /// <summary>
            /// Parses an eight-digit hex address, one separator character and a four-digit hex
            /// value, e.g. "80123456 00FF" gives address 0x80123456 and value 0xFF.
            /// </summary>
            public Code(string text)
                :
                base(text)
            {
                // do nothing
            }
            public Code(uint address, uint value)
                :
                base(address, value)
            {
                // do nothing
            }
        }
        public class Cheat : System.IComparable
        {
            private List<Code> _codes = new List<Code>();
            private Game _parent;
            private string _name;
            public string Name
            {
                set
                {
                    // The early return matters: with an unchanged name the entry would be
                    // reassigned and then removed under the same key, dropping the cheat.
                    // Otherwise a cheat already holding the new name is overwritten, and a cheat
                    // never added under its old name makes the lookup throw KeyNotFoundException.
                    if (value == _name)
                        return;
                    // re-key the cheat in the parent game under its new name
                    _parent._cheats[value] = _parent._cheats[_name];
                    _parent._cheats.Remove(_name);
                    _name = value;
                }
                get
                {
                    return _name;
                }
            }
            public int CompareTo(object obj)
            {
                if (obj is Cheat)
                {
                    Cheat c = (Cheat)obj;
                    // Orders cheats by name with string.CompareTo, which compares using the
                    // current culture.
                    return this.Name.CompareTo(c.Name);
                }
                throw new System.ArgumentException("Object is not a `Cheat`.");
            }
            public void AddCode(Code c)
            {
                _codes.Add(c);
            }
            public void AddCodeFromLine(string line)
            {
                _codes.Add(new Code(line));
            }
            public void AddLines(string[] lines)
            {
                for (int i = 0; i < lines.Length; ++i)
                {
                    AddCodeFromLine(lines[i]);
                }
            }
            /// <summary>
            /// Clears the old codes, then parses each line in order; a line that fails to parse
            /// throws after the earlier lines were already added.
            /// </summary>
            public void SetLines(string[] lines)
            {
                this._codes.Clear();
                AddLines(lines);
            }
            /// <summary>
            /// Returns the live list, so callers see later changes to this cheat.
            /// </summary>
            public IEnumerable<Code> GetCodes()
            {
                return this._codes;
            }
            public Cheat(Game parent, string name)
            {
                _parent = parent;
                _name = name;
            }
            public Cheat(Game parent, string name, string[] lines)
            {
                _parent = parent;
                _name = name;
                AddLines(lines);
            }
        }
        public class Game : System.IComparable
        {
            public string _name = "";
            Ini.Section _section;
            public string Name
            {
                get
                {
                    // Drops the last seven characters (the length of ".Cheats") without checking
                    // that they are that suffix; "Mario.Cheats" gives "Mario", and names shorter
                    // than seven characters come back unchanged.
                    if (_name.Length < ".Cheats".Length)
                        return _name;
                    return _name.Substring(0, _name.Length - ".Cheats".Length);
                }
                set
                {
                    _name = value;
                }
            }
            /// <summary>
            /// Public so Cheat.Name can re-key entries; keyed by cheat name, so a duplicate name
            /// replaces the earlier cheat.
            /// </summary>
            public Dictionary<string, Cheat> _cheats = new Dictionary<string, Cheat>();
            public int CompareTo(object obj)
            {
                if (obj is Game)
                {
                    Game g = (Game)obj;
                    return Name.CompareTo(g.Name);
                }
                throw new System.ArgumentException("Object is not a `Game`.");
            }
            public Cheat[] GetCheats()
            {
                int counter = 0;
                Cheat[] result = new Cheat[_cheats.Count];
                foreach (Cheat c in _cheats.Values)
                {
                    result[counter++] = c;
                }
                return result;
            }
            public Cheat GetCheat(string name)
            {
                return _cheats[name];
            }
            public void AddCheat(Cheat c)
            {
                _cheats[c.Name] = c;
            }
            public Game(Ini.Section section)
            {
                // Matches the key holding a cheat's name.
                Regex begin_match = new Regex(@"^CheatName([0-9]*)$", RegexOptions.Compiled);
                // Matches the keys holding the code lines of a cheat.
                Regex code_match = new Regex(@"^CheatName([0-9]*)Code([0-9]*)$", RegexOptions.Compiled);
                Cheat active = null;
                List<Ini.Key> keys;
                _section = section;
                _name = section.Name;
                keys = section.GetKeys();
                // Code lines attach to the most recent CheatName key in the order GetKeys returns
                // them, not by the number inside the key; code keys seen before any CheatName are
                // dropped, and keys matching neither pattern are ignored.
                foreach (Ini.Key k in keys)
                {
                    if (code_match.IsMatch(k.Name))
                    {
                        if (active != null)
                        {
                            active.AddCodeFromLine(k.Value);
                        }
                        continue;
                    }
                    if (begin_match.IsMatch(k.Name))
                    {
                        // new cheat
                        active = new Cheat(this, k.Value);
                        AddCheat(active);
                    }
                }
            }
            public Game(string name)
            {
                // Appending the suffix makes the key used by AddGame(string) match the one GetGame
                // looks up.
                _name = name + ".Cheats";
            }
        }

        Dictionary<string, Game> _games = new Dictionary<string, Game>();

        /// <summary>
        /// Stored under the raw section name, so a section named "X.Cheats" is found by
        /// GetGame("X"); a game already under that name is replaced.
        /// </summary>
        public Game AddGame(Ini.Section section)
        {
            return this._games[section.Name] = new Game(section);
        }
        public Game AddGame(string name)
        {
            Game g = new Game(name);
            return this._games[g._name] = g;
        }
        public Game[] GetGames()
        {
            int counter = 0;
            Game[] result = new Game[_games.Count];
            // Copies the values into a new array, ordered as the dictionary enumerates them.
            foreach (Game item in _games.Values)
            {
                result[counter++] = item;
            }
            return result;
        }
        public Game GetGame(string name)
        {
            return _games[name + ".Cheats"];
        }

        public NemuCheat(string path)
            :
            base(path)
        {
            List<Ini.Section> sections = GetSections();
            foreach (Ini.Section s in sections)
            {
                // The root section only holds keys written outside any header, so it does not
                // become a game.
                if (s.Name == "")
                    continue;
                AddGame(s);
            }
        }
    }
}

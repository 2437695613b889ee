/*
 * Parses an INI-style text file into named sections of trimmed name/value pairs and can render
 * them back as text. The constructor reads the file line by line, starting in a nameless root
 * section stored under the empty string, and each bracketed header line opens a new Section that
 * later key lines go into. Sections and keys live in dictionaries keyed by name, so adding a
 * duplicate name replaces the earlier entry. ToString writes every section, the root one without a
 * header line.
 */
using System.IO;
using System.Collections.Generic;

namespace SYRIRIA.FileFormats
{
    // Helper class. Provides access to an INI file
    public class Ini
    {
        public class Key
        {
            string _name;
            string _value;

            /// <summary>
            /// Splits at the first '=' only, so "a = b=c" gives name "a" and value "b=c"; a line
            /// with no '=' makes IndexOf return -1 and Substring throw.
            /// </summary>
            public static Key FromLine(string line)
            {
                Key k;
                int separator = line.IndexOf('=');
                string key = line.Substring(0, separator);
                string value = line.Substring(separator + 1);
                key = key.Trim();
                value = value.Trim();
                k = new Key(key, value);
                return k;
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }
            public override string ToString()
            {
                return string.Format("{0}={1}" + System.Environment.NewLine, Name, Value);
            }
            public Key(string name, string value)
            {
                Name = name;
                Value = value;
            }
        }
        public class Section
        {
            string _name;
            Dictionary<string, Key> _keys = new Dictionary<string, Key>();
            /// <summary>
            /// Trims, then keeps everything between the first and last character, so " [Game] "
            /// yields "Game"; the bracket characters themselves are not checked.
            /// </summary>
            public static Section FromLine(string line)
            {
                line = line.Trim();
                Section s = new Section(line.Substring(1,line.Length - 2));
                return s;
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public Dictionary<string, Key> Keys
            {
                get { return _keys; }
                set { _keys = value; }
            }
            /// <summary>
            /// Keys are stored by name, so adding a key whose name already exists replaces the
            /// earlier one.
            /// </summary>
            public void AddKey(Key k)
            {
                _keys[k.Name] = k;
            }
            public void AddKey(string name, string value)
            {
                Key k = new Key(name, value);
                _keys[name] = k;
            }
            public void RemoveKey(string name)
            {
                _keys.Remove(name);
            }
            public List<Key> GetKeys()
            {
                List<Key> ret = new List<Key>();
                // Values come out in the dictionary's enumeration order.
                foreach (KeyValuePair<string, Key> k in _keys)
                {
                    ret.Add(k.Value);
                }
                return ret;
            }
            public override string ToString()
            {
                string ret = "";
                // The root section, named "", writes only its key lines, so keys that came before
                // the first header are written back without a header.
                if (_name != "")
                {
                    ret += string.Format("[{0}]" + System.Environment.NewLine, _name);
                }
                foreach (KeyValuePair<string, Key> pair in _keys)
                {
                    Key k = pair.Value;
                    ret += k.ToString();
                }
                return ret;
            }

            public Section(string name)
            {
                _name = name;
            }
            public Section()
            {
            }
        }
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        /// <summary>
        /// Stores the section under its own Name, replacing any section already held under that
        /// name.
        /// </summary>
        public void AddSection(Section s)
        {
            _sections[s.Name] = s;
        }
        public void AddSection(string name)
        {
            Section s = new Section(name);
            _sections[name] = s;
        }
        public void RemoveSection(string name)
        {
            _sections.Remove(name);
        }
        /// <summary>
        /// Throws KeyNotFoundException when the named section has not been added; the overloads
        /// without a section name use the root section the constructor creates.
        /// </summary>
        public void AddKey(string section, string name, string value)
        {
            _sections[section].AddKey(name, value);
        }
        public void AddKey(string name, string value)
        {
            _sections[""].AddKey(name, value);
        }
        public void RemoveKey(string section, string name)
        {
            _sections[section].RemoveKey(name);
        }
        public void RemoveKey(string name)
        {
            _sections[""].RemoveKey(name);
        }
        public List<Section> GetSections()
        {
            List<Section> ret = new List<Section>();
            foreach (KeyValuePair<string, Section> pair in _sections)
            {
                ret.Add(pair.Value);
            }
            return ret;
        }
        public override string ToString()
        {
            string ret = "";
            foreach (KeyValuePair<string, Section> pair in _sections)
            {
                Section s = pair.Value;
                string text = s.ToString();
                // Skips sections that render to nothing, such as the root section when it holds no
                // keys; each kept section is followed by an extra blank line.
                if (text.Length >= 1)
                {
                    ret += s.ToString() + System.Environment.NewLine;
                }
            }
            return ret;
        }

        Dictionary<string, Section> _sections = new Dictionary<string, Section>();
        string _path;

        public Ini(string path)
        {
            FileInfo info = new FileInfo(path);
            // FileMode.Open requires the file to exist; the stream is disposed along with the
            // reader that wraps it.
            FileStream fs = info.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            using (StreamReader reader = new StreamReader(fs))
            {
                Path = path;
                string line;
                // The root section must exist before the loop so that key lines appearing before
                // any header have a section to go into.
                _sections[""] = new Section("");
                Section current = _sections[""];

                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    string str = line.Trim();
                    if (str.Length == 0)
                    {
                        continue;
                    }
                    // Lines whose first non-blank character is '#' or ';' are treated as comments
                    // and dropped.
                    if (str[0] == '#' || str[0] == ';')
                    {
                        continue;
                    }
                    else if (str[0] == '[')
                    {
                        // A repeated header replaces the earlier section of that name in
                        // _sections, so keys read under the earlier one are no longer reachable
                        // through this Ini.
                        current = Section.FromLine(str);
                        AddSection(current);
                    }
                    else
                    {
                        Key k = Key.FromLine(str);
                        current.AddKey(k);
                    }
                }
            }
        }
    }
}

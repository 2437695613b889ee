/*
 * Loads known function fingerprints from a SQLite database into a dictionary keyed by MD5 and
 * matches them against other data. LoadFromFile reads the fp table, attaches relocations from
 * reloc rows with the same MD5, and then adds names from the list table. GetMatches pairs
 * fingerprints shared with another manager. SearchSlow scans a raw binary word by word for
 * fingerprint bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections;


using System.Data.SQLite;

namespace SYRIRIA.MIPS.Fingerprints
{

    public class FingerprintManager
    {
        private SQLiteConnection conn;

        private string _path;
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Columns are read by position, so the table layout must match these ordinals. Column 6
        /// sizes both the instruction bytes from column 9 and the bitmask from column 10. A later
        /// row with the same MD5 replaces an earlier one.
        /// </summary>
        public void LoadFromFile(string path)
        {

            conn = new SQLiteConnection("URI=file:" + path);
            conn.Open();

            SQLiteCommand selectFPs = new SQLiteCommand("SELECT * FROM fp;", conn);
            SQLiteDataReader fps = selectFPs.ExecuteReader();

            while (fps.Read())
            {
                byte[] instruction_stream = new byte[fps.GetInt32(6)];
                byte[] reloctab_bitmask = new byte[fps.GetInt32(6)];
                fps.GetBytes(9, 0, instruction_stream, 0, instruction_stream.Length);
                fps.GetBytes(10, 0, reloctab_bitmask, 0, reloctab_bitmask.Length);

                Fingerprint f = new Fingerprint(
                    fps.GetInt32(2),
                    fps.GetString(3),
                    fps.GetString(4),
                    fps.GetString(5),
                    fps.GetInt32(6),
                    fps.GetString(7),
                    fps.GetString(8),
                    reloctab_bitmask,
                    instruction_stream
                );


                // One parameterised query runs per fp row while the outer reader is still open.
                SQLiteCommand selectRels = conn.CreateCommand();
                selectRels.CommandText = "SELECT * FROM reloc WHERE reloc_md5 = @md5;";
                selectRels.Parameters.AddWithValue("@md5", f.Md5);

                SQLiteDataReader rels = selectRels.ExecuteReader();
                while (rels.Read())
                {
                    Elf.Relocation rel = new Elf.Relocation(
                        (uint)rels.GetInt32(3),
                        (uint)rels.GetInt32(5),
                        rels.GetString(6)
                    );

                    f.Relocations.Add(rel);
                }

                rels.Close();

                fingerprints[f.Md5] = f;
            }
            fps.Close();


            SQLiteCommand selectLists = new SQLiteCommand("SELECT DISTINCT list_name, list_md5 FROM list;", conn);
            SQLiteDataReader lists = selectLists.ExecuteReader();

            // A list row whose MD5 has no loaded fingerprint throws KeyNotFoundException. DISTINCT
            // keeps a repeated name and MD5 pair from being added twice.
            while (lists.Read())
            {
                string fp_md5 = lists.GetString(1);
                string name = lists.GetString(0);

                fingerprints[fp_md5].Names.Add(name);

            }
            lists.Close();

            conn.Close();

        }

        public void LoadFromFile()
        {
            this.LoadFromFile(_path);
        }

        /// <summary>
        /// Writes the fp, reloc and list tables in the column order LoadFromFile reads, creating
        /// them where the file has none; rows already there under a saved MD5 are replaced.
        /// </summary>
        public void SaveToFile(string path)
        {
            conn = new SQLiteConnection("URI=file:" + path);
            conn.Open();

            Execute("CREATE TABLE IF NOT EXISTS fp (fp_id INTEGER PRIMARY KEY, fp_import_id INTEGER, fp_relocation_count INTEGER, fp_comment TEXT, fp_source TEXT, fp_md5 TEXT, fp_length INTEGER, fp_disassembly TEXT, fp_c_compare_func TEXT, fp_instructions BLOB, fp_masks BLOB);");
            Execute("CREATE TABLE IF NOT EXISTS reloc (reloc_id INTEGER PRIMARY KEY, reloc_md5 TEXT, reloc_index INTEGER, reloc_type INTEGER, reloc_target INTEGER, reloc_location INTEGER, reloc_symbol TEXT);");
            Execute("CREATE TABLE IF NOT EXISTS list (list_name TEXT, list_md5 TEXT);");

            SQLiteTransaction transaction = conn.BeginTransaction();
            foreach (Fingerprint f in fingerprints.Values)
            {
                Execute("DELETE FROM fp WHERE fp_md5 = @md5;", "@md5", f.Md5);
                Execute("DELETE FROM reloc WHERE reloc_md5 = @md5;", "@md5", f.Md5);
                Execute("DELETE FROM list WHERE list_md5 = @md5;", "@md5", f.Md5);

                byte[] instruction_stream = new byte[f.Length];
                byte[] reloctab_bitmask = new byte[f.Length];
                for (int i = 0; i < f.Length; i += 4)
                {
                    for (int b = 0; b < 4; b++)
                    {
                        instruction_stream[i + b] = (byte)((uint)f.Instructions[i / 4] >> (24 - 8 * b));
                        reloctab_bitmask[i + b] = (byte)(f.Masks[i / 4] >> (24 - 8 * b));
                    }
                }

                Execute("INSERT INTO fp VALUES (NULL, 0, @rc, @cmt, @src, @md5, @len, @disa, '', @insn, @msks);",
                    "@rc", f.RelocationCount, "@cmt", f.Comment ?? "", "@src", f.Source ?? "", "@md5", f.Md5,
                    "@len", f.Length, "@disa", f.Disassembly ?? "", "@insn", instruction_stream, "@msks", reloctab_bitmask);

                for (int i = 0; i < f.Relocations.Count; i++)
                {
                    Elf.Relocation rel = f.Relocations[i];
                    Execute("INSERT INTO reloc VALUES (NULL, @md5, @index, @type, @target, @location, @symbol);",
                        "@md5", f.Md5, "@index", i, "@type", rel.Type, "@target", rel.Target, "@location", rel.Location, "@symbol", rel.Symbol ?? "");
                }

                foreach (string name in f.Names)
                {
                    Execute("INSERT INTO list VALUES (@name, @md5);", "@name", name, "@md5", f.Md5);
                }
            }
            transaction.Commit();

            conn.Close();
        }

        /// <summary>
        /// Runs one statement on the open connection, its values bound as name and value pairs.
        /// </summary>
        private void Execute(string text, params object[] parameters)
        {
            SQLiteCommand cmd = conn.CreateCommand();
            cmd.CommandText = text;
            for (int i = 0; i < parameters.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
            }
            cmd.ExecuteNonQuery();
        }

        public void SaveToFile()
        {
            this.SaveToFile(_path);
        }

        private Dictionary<string, Fingerprint> fingerprints = new Dictionary<string, Fingerprint>();

        public Dictionary<string, Fingerprint> Fingerprints
        {
            get { return fingerprints; }
        }

        /// <summary>
        /// Keeps the path so the parameterless LoadFromFile and SaveToFile can use it, and loads at
        /// once.
        /// </summary>
        public FingerprintManager(string path)
        {
            this.LoadFromFile(_path = path);
        }

        public FingerprintManager()
        {

        }

        /// <summary>
        /// The address is the other manager's first name read as hex, so "80012340" gives
        /// 0x80012340. An empty Names list or a non-hex name throws.
        /// </summary>
        public List<Match> GetMatches(FingerprintManager mgr)
        {
            List<Match> ret = new List<Match>();
            foreach (Fingerprint f in this.Fingerprints.Values)
            {
                if (mgr.Fingerprints.ContainsKey(f.Md5))
                {
                    ret.Add(new Match(f, this, Convert.ToUInt32(mgr.Fingerprints[f.Md5].Names[0], 16)));
                }
            }
            return ret;
        }

        /// <summary>
        /// Tries every fingerprint at each word-aligned offset, and a trailing partial word is
        /// never tried. The done bits follow the dictionary's enumeration order, so each
        /// fingerprint is reported at most once. After a match the matched bytes are skipped: a
        /// match at 0x100 with Length 0x40 sets j to 0x13C, and the loop's +4 resumes the scan at
        /// 0x140.
        /// </summary>
        public List<Match> SearchSlow(uint base_address, Byte[] binary)
        {

            List<Match> ret = new List<Match>();
            BitArray done = new BitArray(this.Fingerprints.Values.Count);
            int i = 0;
            for (int j = 0; j < (binary.Length & ~3); j += 4)
            {
                i = 0;
                foreach (Fingerprint f in this.Fingerprints.Values)
                {
                    if (done[i])
                    {
                        i++;
                        continue;
                    }

                    if (f.Match(binary, j))
                    {
                        Match m = new Match(f, this, (uint)(base_address + j));

                        ret.Add(m);

                        done[i++] =  true;
                        j += f.Length - 4;
                        break;
                    }
                    i++;
                }
            }

            return ret;
        }


    }
}

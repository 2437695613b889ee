/*
 * Loads every fingerprint row into two in-memory lookup tables when it is opened. After that,
 * instructions, variants and relocations are read from the SQLite file only when first asked for,
 * and are then cached on the objects. Fingerprint, Variant and Relocation each keep a
 * back-reference to the owning Database and use its parameterised Query helper, so the connection
 * must stay open while any of them may still load data. GetVariants builds the variants of a
 * fingerprint and fills the id table as it goes. A variant's relocations drive
 * GetAdditionalSymbols, which turns them into named addresses inside a matched function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using SYRIRIA.MIPS.ISA;

using System.Data.SQLite;

namespace SYRIRIA.MIPS.Fingerprints
{
	/// <summary>
	/// Owns the single connection. The fingerprint tables are complete once the constructor
	/// returns, while the variant tables grow only as GetVariants is called.
	/// </summary>
	public class Database
	{
		/// <summary>
		/// Row of the fingerprints table, with columns read by position as id, md5 and length.
		/// </summary>
		public class Fingerprint
		{
			private Database _parent;
			
			private int    _id;
			private string _md5;
			private int    _length;
			
			/// <summary>
			/// Both caches start null, and null means not loaded yet; once set they are never
			/// refreshed.
			/// </summary>
			private List<Instruction> _insns = null;
			private string _to_string = null;
			
			public int ID { get { return _id; } }
			public string Md5 { get { return _md5; } }
			public int Length { get { return _length; } }
			
			public List<Instruction> Instructions
			{
				get
				{
					if (_insns != null)
						return _insns;
					
					_insns = new List<Instruction>();
					
					// Reads this fingerprint's rows once. Column 1 holds the word as a signed
					// 32-bit value that is reinterpreted as unsigned, so a stored -1 becomes
					// 0xFFFFFFFF.
					SQLiteDataReader reader = _parent.Query("SELECT * FROM instructions WHERE fingerprint_id = @id;", "@id", _id);
					
					while(reader.Read())
					{
						_insns.Add(new Instruction((uint)(reader.GetInt32(1))));
					}
					
					reader.Close();
					
					return _insns;
				}
			}
			
			public List<Variant> GetVariants()
			{
				return _parent.GetVariants(this);
			}
			
			/// <summary>
			/// Cached after the first call. Variants A and B give "{ A, B }", and no variants give
			/// "{ }".
			/// </summary>
			public override string ToString()
			{
				if (_to_string != null)
					return _to_string;
				
				_to_string = "{ ";
				List<Variant> vars = GetVariants();
				
				for (int i = 0; i < vars.Count; i++)
					_to_string += vars[i].Name + (i+1 == vars.Count ? " " : ", ");
				
				_to_string += "}";
				
				return _to_string;
			}
			
			/// <summary>
			/// Throws when no row has this hash; if several rows match, the last one read sets the
			/// fields.
			/// </summary>
			public Fingerprint(Database parent, string md5)
			{
				_parent = parent;
				
				SQLiteDataReader reader = parent.Query("SELECT * FROM fingerprints WHERE fingerprint_md5 = @md5;", "@md5", md5);
				
				if (!reader.HasRows)
				{
					reader.Close();
					throw new ApplicationException("Fingerprint does not exist.");
				}
				
				while(reader.Read())
				{
					_id = reader.GetInt32(0);
					_md5 = reader.GetString(1);
					_length = reader.GetInt32(2);
				}
				
				reader.Close();
			}
			
			/// <summary>
			/// Unlike the md5 form, an unknown id does not throw: the fields keep their defaults of
			/// 0, null and 0.
			/// </summary>
			public Fingerprint(Database parent, int id)
			{
				_parent = parent;
				
				SQLiteDataReader reader = parent.Query("SELECT * FROM fingerprints WHERE fingerprint_id = @id;", "@id", id);
				
				while(reader.Read())
				{
					_id = reader.GetInt32(0);
					_md5 = reader.GetString(1);
					_length = reader.GetInt32(2);
				}
				
				reader.Close();
			}
			
			/// <summary>
			/// Builds the object from a row the caller has already read, so no query is made.
			/// </summary>
			public Fingerprint(Database parent, int id, string md5, int length)
			{
				_parent = parent;
				
				_id = id;
				_md5 = md5;
				_length = length;
			}
		}
		
		/// <summary>
		/// One named variant of a fingerprint. The row columns are fingerprint id, variant id,
		/// name, source and import id.
		/// </summary>
		public class Variant
		{
		
			private Database _parent;
			
			private int _fingerprint_id;
			private int    _id;
			private string _name;
			private string _source;
			private int    _import_id;
			
			private List<Relocation> _relocs = null;
		
			public int FingerprintId { get { return _fingerprint_id; } }
			public int Id     { get { return _id; } }
			public string Name { get { return _name; } }
			public string Source { get { return _source; } }
			public int ImportId { get { return _import_id; } }
			/// <summary>
			/// GetRelocations also stores into _relocs, so this property and that method hand out
			/// the same list object.
			/// </summary>
			public List<Relocation> Relocations { get { if(_relocs == null) { return _relocs = GetRelocations(); } else return _relocs; } }
		
			public Fingerprint GetFingerprint()
			{
				return _parent.GetFingerprint(_fingerprint_id);
			}
		
			public List<Relocation> GetRelocations()
			{
				if (_relocs != null)
					return _relocs;
				
				List<Relocation> relocations = new List<Relocation>();
				// Columns are read by position as address, id, symbol, value and type; address and
				// value are reinterpreted from signed 32-bit.
				SQLiteDataReader reader = _parent.Query("SELECT * FROM relocations WHERE variant_id = @id;", "@id", _id);
			
				while(reader.Read())
				{
					Relocation reloc = new Relocation(_parent);
					reloc.Address    = (UInt32)(reader.GetInt32(0));
					reloc.Id         = reader.GetInt32(1);
					reloc.Symbol     = reader.GetString(2);
					reloc.Value      = (UInt32)(reader.GetInt32(3));
					reloc.Type       = reader.GetInt32(4);
					reloc.VariantId  = _id;
					
					relocations.Add(reloc);
				}
				
				reader.Close();
				
				_relocs = relocations;
				
				return relocations;
			}
			
			/// <summary>
			/// Pairs a computed address with the symbol name from the relocation that produced it.
			/// </summary>
			public class SymMatch
			{
				public uint Address;
				public string Name;
				public SymMatch(uint a, string n) { Address = a; Name = n; }
			}
			
			// Compute address of useful .sym symbols associated with the variant's relocations.
			public List<SymMatch> GetAdditionalSymbols(List<Instruction> function)
			{
				// Keyed by address, so duplicates collapse to the first symbol seen and the result
				// comes out in ascending address order.
				SortedDictionary<uint, SymMatch> symbols = new SortedDictionary<uint, SymMatch>();
				
				List<Relocation>  relocs = GetRelocations();
				
				for (int i = 0; i < relocs.Count; i++)
				{
					SymMatch ss;
					// Relocations whose symbol is one of these four section names add nothing;
					// only other symbol names produce entries.
					switch (relocs[i].Symbol)
					{
						case ".rodata": { break; };
						case ".text":   { break; };
						case ".data":   { break; };
						case ".bss":    { break; };
						default:
						{
							// Only types 4 and 5 produce an entry. Any other type, including 6, is
							// passed over here.
							switch (relocs[i].Type)
							{
								case 4: // R_MIPS_26
								{
									// Address is a byte offset into the function, so dividing by 4
									// gives the instruction index (offset 0x18 is instruction 6).
									// The instruction's Target is then ORed with 0x80000000.
									SymMatch s = new SymMatch(function[(int)(relocs[i].Address / 4)].Target | 0x80000000, relocs[i].Symbol);
									// Continue moves on to the next relocation, which here has the
									// same effect as break.
									if (symbols.ContainsKey(s.Address))
										continue;
									
									symbols.Add(s.Address, s);
									
									break;
								};
								// Joins this instruction's low 16 bits, shifted up, with the low
								// 16 bits at the next relocation's offset, so the next relocation
								// must mark the paired low half. The short cast sign-extends that
								// half: 0x8010 and 0xFFF0 give 0x80100000 - 16 = 0x800FFFF0.
								case 5: // R_MIPS_HI16
								{
									
									//                                                  First, left shift first instruction. Then add the lower 16 bits of second instruction.
									ss = new SymMatch((uint)((((function[(int)(relocs[i].Address / 4)].Word & 0xFFFF) <<  16) + ((short)(function[(int)(relocs[i+1].Address / 4)].Word & 0xFFFF)))), relocs[i].Symbol);
									
									if (!symbols.ContainsKey(ss.Address))
										symbols.Add(ss.Address, ss);
									
									break;
								};
							};
							break;
						}
					}
				}
				
				return new List<SymMatch>(symbols.Values);
			}
			
			/// <summary>
			/// Column 1 is not read back because _id is already set. With no matching row, all
			/// other fields keep their defaults.
			/// </summary>
			public void ReadFromDb()
			{
				SQLiteDataReader reader = _parent.Query("SELECT * FROM variants WHERE variant_id = @id;", "@id", _id);
			
				while(reader.Read())
				{
					_fingerprint_id = reader.GetInt32(0);
					_name = reader.GetString(2);
					_source = reader.GetString(3);
					_import_id = reader.GetInt32(4);
				}
			
				reader.Close();
			}
		
			public override string ToString()
			{
				return _name;
			}
		
			/// <summary>
			/// Runs its own query right away to fill the remaining fields.
			/// </summary>
			public Variant(Database parent, int id)
			{
				_parent = parent;
				_id     = id;
				
				ReadFromDb();
			}
			
			/// <summary>
			/// Filled from a row that GetVariants has already read, so no extra query is made.
			/// </summary>
			public Variant(Database parent, int fpid, int id, string name, string source, int import_id)
			{
				_parent = parent;
				
				_fingerprint_id = fpid;
				_id = id;
				_name = name;
				_source = source;
				_import_id = import_id;
			}
		}
		
		/// <summary>
		/// Plain holder that GetRelocations fills one property at a time.
		/// </summary>
		public class Relocation
		{
			private Database _parent;
			
			private uint   _address;
			private int    _id;
			private string _sym;
			private uint   _value;
			private int    _type;
			private int    _variant_id;
			
			public uint     Address   { get { return _address;   } set { _address   = value; } }
			public int      Id        { get { return _id;        } set { _id        = value; } }
			public string   Symbol    { get { return _sym;       } set { _sym       = value; } }
			public uint     Value     { get { return _value;     } set { _value     = value; } }
			public int      Type      { get { return _type;      } set { _type      = value; } }
			public int      VariantId { get { return _variant_id;} set { _variant_id= value; } }
			
			/// <summary>
			/// Type 5 with symbol x prints "R_MIPS_HI16 - x"; any type outside 4 to 6 prints
			/// "Unknown".
			/// </summary>
			public override string ToString()
			{
				string str = "";
				
				switch(_type)
				{
					case 4:  str += "R_MIPS_26"  ; break;
					case 5:  str += "R_MIPS_HI16"; break;
					case 6:  str += "R_MIPS_LO16"; break;
					default: str += "Unknown"    ; break;
				}
				
				str += " - " + Symbol;
				
				return str;
			}
			
			public Relocation(Database db)
			{
				_parent = db;
			}
		}
		
		private SQLiteConnection _connection;
		
		/// <summary>
		/// Answered only from the tables filled by the constructor; an unknown hash returns null
		/// and never triggers a query.
		/// </summary>
		public Fingerprint GetFingerprint(string md5)
		{
			if (_fingerprints_md5.ContainsKey(md5))
				return _fingerprints_md5[md5];
			
			return null;
		}
		
		/// <summary>
		/// Both tables hold the same Fingerprint objects, indexed two ways.
		/// </summary>
		private Dictionary<string, Fingerprint>     _fingerprints_md5 = new Dictionary<string, Fingerprint>();
		private Dictionary<int   , Fingerprint>     _fingerprints_id  = new Dictionary<int   , Fingerprint>();
		
		/// <summary>
		/// _variants_id is filled only as a side effect of GetVariants, and _variants_md5 caches
		/// each fingerprint's list under its hash.
		/// </summary>
		private Dictionary<int, Variant>            _variants_id  = new Dictionary<int, Variant>();
		private Dictionary<string, List<Variant> >  _variants_md5 = new Dictionary<string, List<Variant> >();
		
		public Fingerprint GetFingerprint(int id)
		{
			if (_fingerprints_id.ContainsKey(id))
				return _fingerprints_id[id];
			
			return null;
		}
		
		/// <summary>
		/// The first call per hash queries the database. Later calls return the same list object,
		/// so a caller that edits it also edits the cache.
		/// </summary>
		public List<Variant> GetVariants(Fingerprint f)
		{
			if (_variants_md5.ContainsKey(f.Md5))
				return _variants_md5[f.Md5];
			
			// known_names records names already seen: when rows share a name, only the first one
			// read becomes a variant. Rows 7 "A" and 9 "A" yield the single variant 7.
			Hashtable known_names = new Hashtable();
			SQLiteDataReader reader = Query("SELECT * FROM variants WHERE fingerprint_id = @id;", "@id", f.ID);
			
			List<Variant> variants = new List<Variant>();
			
			while(reader.Read())
			{
				if (!known_names.ContainsKey(reader.GetString(2)))
				{
					Variant v = new Variant(this, reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetString(3), reader.GetInt32(4));
					_variants_id[v.Id] = v;
					
					variants.Add(v);
					
					known_names.Add(v.Name, true);
				}
			}
			
			reader.Close();
			
			_variants_md5[f.Md5] = variants;
			
			return variants;
		}
		
		/// <summary>
		/// Returns an open reader; each caller in this class closes it after reading.
		/// </summary>
		protected SQLiteDataReader Query(string text)
		{
			SQLiteCommand cmd = _connection.CreateCommand();
			cmd.CommandText = text;
			
			SQLiteDataReader result = cmd.ExecuteReader();
			
			return result;
		}
		
		/// <summary>
		/// Binds exactly one named parameter, so the value is passed separately from the SQL text.
		/// </summary>
		protected SQLiteDataReader Query(string text, string name, object value)
		{
			SQLiteCommand cmd = _connection.CreateCommand();
			cmd.CommandText = text;
			cmd.Parameters.AddWithValue(name, value);
			
			SQLiteDataReader result = cmd.ExecuteReader();
			
			return result;
		}
		
		/// <summary>
		/// Opening reads every fingerprint row eagerly and stores each one under both its id and
		/// its hash.
		/// </summary>
		public Database(string path)
		{
			_connection = new SQLiteConnection("URI=file:" + path);
			_connection.Open();
			
			SQLiteDataReader reader = this.Query("SELECT * FROM fingerprints;");
			while (reader.Read())
			{
				Fingerprint fp = new Fingerprint(this, reader.GetInt32(0), reader.GetString(1), reader.GetInt32(2));
				
				_fingerprints_id [fp.ID] = fp;
				_fingerprints_md5[fp.Md5]  = fp;
			}
			
			reader.Close();
		}
	}
}

/*
 * Reads a cheat file in INI form into Game objects keyed by section name, each holding Cheat
 * objects keyed by name with their GamesharkCode lists, and writes Games back in the same key
 * layout. LoadFromIni, which the constructor and Reload both call, clears Games and rebuilds it
 * from disk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using SYRIRIA.FileFormats;

namespace SYRIRIA.Cheats
{
	public class Nemu
	{
		private Dictionary<string,Game> _games = new Dictionary<string, Game>();
		public Dictionary<string,Game> Games
		{
			get{ return _games; }
			set{ _games = value; }
		}
		
		private string _path;
		public string Path
		{
			get{ return _path; }
			set{ _path = value; }
		}
		
		public string Filename
		{
			get{ return System.IO.Path.GetFileName(Path); }
		}
		
		private Ini ini;
		
		public Nemu(string path)
		{
			Path = path;
			LoadFromIni();
		}
		
		public void LoadFromIni()
		{
			int x = 0;
			ini = new Ini(_path);
			Games.Clear();
			
			foreach(Ini.Section s in ini.GetSections())
			{
				// The first section GetSections returns is skipped.
				if(x++ > 0)
				{
					Game new_game = new Game(s.Name);
					Cheat  new_cheat = null;
					foreach(Ini.Key k in s.Keys.Values)
					{
						if(Regex.IsMatch(k.Name,"^CheatName([0-9]*)$"))
						{
							new_cheat = new Cheat(k.Value);
							new_game.Cheats.Add(new_cheat.Name,new_cheat);
						}
						else if(Regex.IsMatch(k.Name,"^CheatName([0-9]*)Code([0-9]*)$"))
						{
							// A code joins the last cheat created in key enumeration order, not
							// one chosen by the numbers in its key; NumCheats and CheatNameNCount
							// keys match neither pattern and are skipped.
							new_cheat.Codes.Add(new GamesharkCode(k.Value));
						}
					}
					
					Games.Add(new_game.Name,new_game);
				}
			}
		}
		
		public void WriteToIni()
		{
			
			FileInfo fi = new FileInfo(Path);
			// FileMode.Create truncates the file, and cheats are renumbered from zero for each
			// game.
			StreamWriter w = new StreamWriter(fi.Open(FileMode.Create,FileAccess.ReadWrite,FileShare.ReadWrite));
			
			foreach(Game g in Games.Values)
			{
				int y = 0;
				w.WriteLine(String.Format("[{0}]",g.Name));
				w.WriteLine("NumCheats="+g.Cheats.Count);
				
				foreach(Cheat c in g.Cheats.Values)
				{
					int x = 0;
					w.WriteLine("CheatName"+y+"="+c.Name);
					foreach(GamesharkCode d in c.Codes)
					{
						w.WriteLine(String.Format("CheatName{0}Code{1}={2}",y,x,d.ToString()));
						x++;
					}
					
					w.WriteLine(String.Format("CheatName{0}Count={1}",y,c.Codes.Count));
					w.WriteLine("");
					y++;
				}
			}
			
			w.Flush();
			w.Close();
		}
		
		public void Reload()
		{
			LoadFromIni();
		}
	}
}

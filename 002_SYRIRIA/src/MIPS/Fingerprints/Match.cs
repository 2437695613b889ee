/*
 * Records that a fingerprint known to a FingerprintManager was found at an address in the image.
 * It formats the match as the address followed by the fingerprint's name, a brace list when
 * several names share the fingerprint, or "<undefined>" when it has none.
 */
using System.Collections.Generic;

using SYRIRIA.Elf;

namespace SYRIRIA.MIPS.Fingerprints
{
    public class Match
    {
        private Fingerprint fingerprint;
        private FingerprintManager manager;

        private uint address;
        private Reloctab reloctab = new Reloctab();

        public Fingerprint Fingerprint { get { return fingerprint; } }
        public FingerprintManager Manager { get { return manager; } }
        public uint Address { get { return address; } }

        public Match(Fingerprint fp, FingerprintManager mgr, uint address)
        {
            this.fingerprint = fp;
            this.manager = mgr;

            this.address = address;
        }

        public string RelocationLookup(uint address)
        {
            string ret = "";

            try
            {
                // The table's indexer throws KeyNotFoundException for an address with no entry,
                // and that becomes a null return.
                ret = reloctab[address].Symbol;
            }
            catch (KeyNotFoundException)
            {
                ret = null;
            }

            return ret;
        }

        public override string ToString()
        {
            string ret = "";

            // For example, address 0x1F40 is written as "0x00001F40 = ".
            ret += string.Format("0x{0:X8} = ", address);
            
            // Names A and B produce "{ A, B }", with a comma after every name but the last.
            if (fingerprint.Names.Count > 1)
            {
                ret += "{";
                
                for (int i = 0; i < fingerprint.Names.Count; i++)
                {
                    ret += " " + fingerprint.Names[i];
                    
                    if (i + 1 != fingerprint.Names.Count)
                        ret += ",";
                }
                
                ret += " }";
            }
            else if (fingerprint.Names.Count == 1)
                ret += fingerprint.Names[0];
            else ret += "<undefined>";

            return ret;
        }

        public List<Symbol> GetInferredSymbols()
        {
            List<Symbol> ret = new List<Symbol>();

            return ret;
        }
    }
}

/*
 * Holds a big-endian MIPS code image with a four-section layout and tables of symbols, relocations
 * and functions, and walks the code one function at a time. Run starts a TraceHead at the entry
 * point; each head calls back into DoOp, which dispatches on the primary opcode through tables
 * filled by InitInstructionHandlers, with SPECIAL and REGIMM forwarding to second-level tables.
 * Handlers track register values through ReadyGprOperation and record stack use, calls, jumps and
 * branch targets on the head. A LUI followed by an ADDIU that yields an in-range address becomes a
 * HI16/LO16 relocation pair plus a data symbol. Each constructor installs the handlers and sets
 * code, entry point and sizes, because EndPoint and the image bounds come from the sections.
 */
using System;
using SYRIRIA.Elf;
using SYRIRIA.MIPS.ISA;
using SYRIRIA.Zelda64;

namespace SYRIRIA.MIPS.Tracer
{
	public class Tracer
	{
		/// <summary>
		/// Private variables and methods
		/// </summary>
        private string filename;
        /// <summary>
        /// One word per four bytes of code, assembled big-endian; indexed by (address - EntryPoint)
        /// / 4 in ReadInsnWordAt.
        /// </summary>
        private uint[] code_swapped;
        private byte[] code;
		private bool ignore_reference_bounds;
        
        /// <summary>
        /// The result goes back out through DoOp: JR returns false when a jr ra ends the function,
        /// and the jump and branch handlers return false when the head's delay-slot or branch check
        /// fails.
        /// </summary>
        public delegate bool InstructionHandler(TraceHead head, Instruction insn);
        
        /// <summary>
        /// Indexed by the 6-bit primary opcode, so all 64 slots must be filled or dispatch hits a
        /// null delegate.
        /// </summary>
        private InstructionHandler[] ops_main = new InstructionHandler[64];
        /// <summary>
        /// Indexed by the Func field of SPECIAL (primary opcode 0) instructions.
        /// </summary>
        private InstructionHandler[] ops_special = new InstructionHandler[64];
        /// <summary>
        /// Indexed by the RT field of REGIMM (primary opcode 1) instructions, which is 5 bits wide,
        /// hence 32 slots.
        /// </summary>
        private InstructionHandler[] ops_regimm = new InstructionHandler[32];
        private InstructionHandler[] ops_tlb = new InstructionHandler[64];
        private InstructionHandler[] ops_cop0 = new InstructionHandler[32];
        private InstructionHandler[] ops_cop1 = new InstructionHandler[32];
        private InstructionHandler[] ops_cop1_bc = new InstructionHandler[4];
        private InstructionHandler[] ops_cop1_s = new InstructionHandler[64];
        private InstructionHandler[] ops_cop1_d = new InstructionHandler[64];
        private InstructionHandler[] ops_cop1_w = new InstructionHandler[64];
        private InstructionHandler[] ops_cop1_l = new InstructionHandler[64];
        /// <summary>
        /// Shared with every TraceHead through head.Tracer; filled by the Add*Symbol methods and
        /// PostProcess.
        /// </summary>
        private Symtab symbols = new Symtab();
        private Reloctab relocations = new Reloctab();
        /// <summary>
        /// Receives one Function per traced range in Run; the Functions property hands out a copy
        /// of its values.
        /// </summary>
        private Functab functions = new Functab();
        private Hinttab hints = new Hinttab();
        /// <summary>
        /// All four sections start at 0x80000000 with size 0. SetEntryPoint places .text, and the
        /// sizes fix the rest: each section starts where the one before it ends. ImageCeiling is the
        /// end of .bss, index 3, so the order text, data, rodata, bss is relied on by index
        /// throughout.
        /// </summary>
        private Sectab sections = new Sectab()
        {
        	new SYRIRIA.Elf.Section(".text", 0x80000000, 0),
        	new SYRIRIA.Elf.Section(".data", 0x80000000, 0),
        	new SYRIRIA.Elf.Section(".rodata", 0x80000000, 0),
        	new SYRIRIA.Elf.Section(".bss", 0x80000000, 0)
        };
        
        /// <summary>
        /// Default window for IsReferenceCandidate: floor inclusive, ceiling exclusive, spanning
        /// 0x800000 bytes; both ends can be moved through ReferenceFloor and ReferenceCeiling.
        /// </summary>
        private uint mem_reference_min = 0x80000000;
        private uint mem_reference_max = 0x80800000;
		
		/// <summary>
		/// Second-level dispatch: SPECIAL looks up its handler by Func, REGIMM by RT, and each
		/// passes the same head and instruction on.
		/// </summary>
		private bool __SPECIAL(TraceHead head, Instruction insn) { return ops_special[insn.Func](head, insn); }
		private bool __REGIMM(TraceHead head, Instruction insn) { return ops_regimm[insn.RT](head, insn); }
		
		/// <summary>
		/// Installed in every slot without a real handler, so any opcode the tracer does not model
		/// stops the whole trace with the instruction's text in the message.
		/// </summary>
		private bool Unhandled(TraceHead head, Instruction insn)
		{
			throw new InvalidCodeException(string.Format("Invalid code encountered. {0}", insn.ToString()));
		}
		
		/// <summary>
		/// Every constructor calls this before anything else. Every slot of ops_main, ops_special
		/// and ops_regimm is assigned; supporting a new instruction means replacing its Unhandled
		/// entry with a handler of the InstructionHandler signature.
		/// </summary>
		public void InitInstructionHandlers()
		{
			// Opcodes 0 and 1 do not name an instruction by themselves; they forward to the
			// SPECIAL and REGIMM tables.
			ops_main[0x00] = new InstructionHandler(__SPECIAL);
			ops_main[0x01] = new InstructionHandler(__REGIMM);
			ops_main[0x02] = new InstructionHandler(J);
			ops_main[0x03] = new InstructionHandler(JAL);
			ops_main[0x04] = new InstructionHandler(BEQ);
			ops_main[0x05] = new InstructionHandler(BNE);
			ops_main[0x06] = new InstructionHandler(BLEZ);
			ops_main[0x07] = new InstructionHandler(Unhandled);
			ops_main[0x08] = new InstructionHandler(ADDI);
			ops_main[0x09] = new InstructionHandler(ADDIU);
			ops_main[0x0A] = new InstructionHandler(Unhandled);
			ops_main[0x0B] = new InstructionHandler(Unhandled);
			ops_main[0x0C] = new InstructionHandler(Unhandled);
			ops_main[0x0D] = new InstructionHandler(Unhandled);
			ops_main[0x0E] = new InstructionHandler(Unhandled);
			ops_main[0x0F] = new InstructionHandler(LUI);
			ops_main[0x10] = new InstructionHandler(Unhandled);
			ops_main[0x11] = new InstructionHandler(Unhandled);
			ops_main[0x12] = new InstructionHandler(Unhandled);
			ops_main[0x13] = new InstructionHandler(Unhandled);
			ops_main[0x14] = new InstructionHandler(Unhandled);
			ops_main[0x15] = new InstructionHandler(Unhandled);
			ops_main[0x16] = new InstructionHandler(Unhandled);
			ops_main[0x17] = new InstructionHandler(Unhandled);
			ops_main[0x18] = new InstructionHandler(Unhandled);
			ops_main[0x19] = new InstructionHandler(Unhandled);
			ops_main[0x1A] = new InstructionHandler(Unhandled);
			ops_main[0x1B] = new InstructionHandler(Unhandled);
			ops_main[0x1C] = new InstructionHandler(Unhandled);
			ops_main[0x1D] = new InstructionHandler(Unhandled);
			ops_main[0x1E] = new InstructionHandler(Unhandled);
			ops_main[0x1F] = new InstructionHandler(Unhandled);
			ops_main[0x20] = new InstructionHandler(Unhandled);
			ops_main[0x21] = new InstructionHandler(Unhandled);
			ops_main[0x22] = new InstructionHandler(Unhandled);
			ops_main[0x23] = new InstructionHandler(LW);
			ops_main[0x24] = new InstructionHandler(Unhandled);
			ops_main[0x25] = new InstructionHandler(Unhandled);
			ops_main[0x26] = new InstructionHandler(Unhandled);
			ops_main[0x27] = new InstructionHandler(Unhandled);
			ops_main[0x28] = new InstructionHandler(Unhandled);
			ops_main[0x29] = new InstructionHandler(Unhandled);
			ops_main[0x2A] = new InstructionHandler(Unhandled);
			ops_main[0x2B] = new InstructionHandler(SW);
			ops_main[0x2C] = new InstructionHandler(Unhandled);
			ops_main[0x2D] = new InstructionHandler(Unhandled);
			ops_main[0x2E] = new InstructionHandler(Unhandled);
			ops_main[0x2F] = new InstructionHandler(Unhandled);
			ops_main[0x30] = new InstructionHandler(Unhandled);
			ops_main[0x31] = new InstructionHandler(Unhandled);
			ops_main[0x32] = new InstructionHandler(Unhandled);
			ops_main[0x33] = new InstructionHandler(Unhandled);
			ops_main[0x34] = new InstructionHandler(Unhandled);
			ops_main[0x35] = new InstructionHandler(Unhandled);
			ops_main[0x36] = new InstructionHandler(Unhandled);
			ops_main[0x37] = new InstructionHandler(Unhandled);
			
			ops_main[0x38] = new InstructionHandler(Unhandled);
			ops_main[0x39] = new InstructionHandler(Unhandled);
			ops_main[0x3A] = new InstructionHandler(Unhandled);
			ops_main[0x3B] = new InstructionHandler(Unhandled);
			ops_main[0x3C] = new InstructionHandler(Unhandled);
			ops_main[0x3D] = new InstructionHandler(Unhandled);
			ops_main[0x3E] = new InstructionHandler(Unhandled);
			ops_main[0x3F] = new InstructionHandler(Unhandled);
			
			// An all-zero word decodes as opcode 0, Func 0, so nop words run through SLL with r0
			// as destination.
			ops_special[0x00] = new InstructionHandler(SLL);
			ops_special[0x01] = new InstructionHandler(Unhandled);
			ops_special[0x02] = new InstructionHandler(Unhandled);
			ops_special[0x03] = new InstructionHandler(Unhandled);
			ops_special[0x04] = new InstructionHandler(Unhandled);
			ops_special[0x05] = new InstructionHandler(Unhandled);
			ops_special[0x06] = new InstructionHandler(Unhandled);
			ops_special[0x07] = new InstructionHandler(Unhandled);
			ops_special[0x08] = new InstructionHandler(JR);
			ops_special[0x09] = new InstructionHandler(JALR);
			ops_special[0x0A] = new InstructionHandler(Unhandled);
			ops_special[0x0B] = new InstructionHandler(Unhandled);
			ops_special[0x0C] = new InstructionHandler(Unhandled);
			ops_special[0x0D] = new InstructionHandler(Unhandled);
			ops_special[0x0E] = new InstructionHandler(Unhandled);
			ops_special[0x0F] = new InstructionHandler(Unhandled);
			
			ops_special[0x10] = new InstructionHandler(Unhandled);
			ops_special[0x11] = new InstructionHandler(Unhandled);
			ops_special[0x12] = new InstructionHandler(Unhandled);
			ops_special[0x13] = new InstructionHandler(Unhandled);
			ops_special[0x14] = new InstructionHandler(Unhandled);
			ops_special[0x15] = new InstructionHandler(Unhandled);
			ops_special[0x16] = new InstructionHandler(Unhandled);
			ops_special[0x17] = new InstructionHandler(Unhandled);
			ops_special[0x18] = new InstructionHandler(Unhandled);
			ops_special[0x19] = new InstructionHandler(Unhandled);
			ops_special[0x1A] = new InstructionHandler(Unhandled);
			ops_special[0x1B] = new InstructionHandler(Unhandled);
			ops_special[0x1C] = new InstructionHandler(Unhandled);
			ops_special[0x1D] = new InstructionHandler(Unhandled);
			ops_special[0x1E] = new InstructionHandler(Unhandled);
			ops_special[0x1F] = new InstructionHandler(Unhandled);
			
			ops_special[0x20] = new InstructionHandler(ADD);
			ops_special[0x21] = new InstructionHandler(ADDU);
			ops_special[0x22] = new InstructionHandler(Unhandled);
			ops_special[0x23] = new InstructionHandler(Unhandled);
			ops_special[0x24] = new InstructionHandler(Unhandled);
			ops_special[0x25] = new InstructionHandler(Unhandled);
			ops_special[0x26] = new InstructionHandler(Unhandled);
			ops_special[0x27] = new InstructionHandler(Unhandled);
			ops_special[0x28] = new InstructionHandler(Unhandled);
			ops_special[0x29] = new InstructionHandler(Unhandled);
			ops_special[0x2A] = new InstructionHandler(Unhandled);
			ops_special[0x2B] = new InstructionHandler(Unhandled);
			ops_special[0x2C] = new InstructionHandler(Unhandled);
			ops_special[0x2D] = new InstructionHandler(Unhandled);
			ops_special[0x2E] = new InstructionHandler(Unhandled);
			ops_special[0x2F] = new InstructionHandler(Unhandled);
			
			ops_special[0x30] = new InstructionHandler(Unhandled);
			ops_special[0x31] = new InstructionHandler(Unhandled);
			ops_special[0x32] = new InstructionHandler(Unhandled);
			ops_special[0x33] = new InstructionHandler(Unhandled);
			ops_special[0x34] = new InstructionHandler(Unhandled);
			ops_special[0x35] = new InstructionHandler(Unhandled);
			ops_special[0x36] = new InstructionHandler(Unhandled);
			ops_special[0x37] = new InstructionHandler(Unhandled);
			ops_special[0x38] = new InstructionHandler(Unhandled);
			ops_special[0x39] = new InstructionHandler(Unhandled);
			ops_special[0x3A] = new InstructionHandler(Unhandled);
			ops_special[0x3B] = new InstructionHandler(Unhandled);
			ops_special[0x3C] = new InstructionHandler(Unhandled);
			ops_special[0x3D] = new InstructionHandler(Unhandled);
			ops_special[0x3E] = new InstructionHandler(Unhandled);
			ops_special[0x3F] = new InstructionHandler(Unhandled);
			
			// Only RT value 1, BGEZ, is modeled among REGIMM encodings.
			ops_regimm[0x00] = new InstructionHandler(Unhandled);
			ops_regimm[0x01] = new InstructionHandler(BGEZ);
			ops_regimm[0x02] = new InstructionHandler(Unhandled);
			ops_regimm[0x03] = new InstructionHandler(Unhandled);
			ops_regimm[0x04] = new InstructionHandler(Unhandled);
			ops_regimm[0x05] = new InstructionHandler(Unhandled);
			ops_regimm[0x06] = new InstructionHandler(Unhandled);
			ops_regimm[0x07] = new InstructionHandler(Unhandled);
			ops_regimm[0x08] = new InstructionHandler(Unhandled);
			ops_regimm[0x09] = new InstructionHandler(Unhandled);
			ops_regimm[0x0A] = new InstructionHandler(Unhandled);
			ops_regimm[0x0B] = new InstructionHandler(Unhandled);
			ops_regimm[0x0C] = new InstructionHandler(Unhandled);
			ops_regimm[0x0D] = new InstructionHandler(Unhandled);
			ops_regimm[0x0E] = new InstructionHandler(Unhandled);
			ops_regimm[0x0F] = new InstructionHandler(Unhandled);
			
			ops_regimm[0x10] = new InstructionHandler(Unhandled);
			ops_regimm[0x11] = new InstructionHandler(Unhandled);
			ops_regimm[0x12] = new InstructionHandler(Unhandled);
			ops_regimm[0x13] = new InstructionHandler(Unhandled);
			ops_regimm[0x14] = new InstructionHandler(Unhandled);
			ops_regimm[0x15] = new InstructionHandler(Unhandled);
			ops_regimm[0x16] = new InstructionHandler(Unhandled);
			ops_regimm[0x17] = new InstructionHandler(Unhandled);
			ops_regimm[0x18] = new InstructionHandler(Unhandled);
			ops_regimm[0x19] = new InstructionHandler(Unhandled);
			ops_regimm[0x1A] = new InstructionHandler(Unhandled);
			ops_regimm[0x1B] = new InstructionHandler(Unhandled);
			ops_regimm[0x1C] = new InstructionHandler(Unhandled);
			ops_regimm[0x1D] = new InstructionHandler(Unhandled);
			ops_regimm[0x1E] = new InstructionHandler(Unhandled);
			ops_regimm[0x1F] = new InstructionHandler(Unhandled);
		}
		
		/// <summary>
		/// Constructors
		/// </summary>
		public Tracer(string path)
		{
			// Only the code is loaded; the entry point stays 0x80000000 and all sizes 0 unless
			// SetEntryPoint and SetSectionSizes are called before Run.
			InitInstructionHandlers();
			LoadFile(path);
		}
		
		public Tracer(string path, uint ep, uint[] sizes)
		{
			InitInstructionHandlers();
			LoadFile(path);
			// The entry point must be set before the sizes, since SetSectionSizes places .data,
			// .rodata and .bss after the end of .text.
			SetEntryPoint(ep);
			SetSectionSizes(sizes);
		}
		
		public Tracer(SYRIRIA.Zelda64.Overlay ovl)
		{
			// Copies the overlay's first four section sizes in their index order, which must match
			// text, data, rodata, bss.
			uint[] sizes = new uint[4];
			InitInstructionHandlers();
			SetEntryPoint(ovl.EntryPoint);
			SetData(ovl.Data);
			for(int i = 0; i < 4; i++)
				sizes[i] = ovl.Sections[i].Size;
			SetSectionSizes(sizes);
		}
		
		public Tracer(byte[] data, uint ep, uint[] sizes)
		{
			InitInstructionHandlers();
			// Same order as the overlay constructor: entry point first, then the code, then the
			// sizes that derive from the entry point.
			SetEntryPoint(ep);
			SetData(data);
			SetSectionSizes(sizes);
		}
		
		/// <summary>
		/// Public accessors
		/// </summary>
        public uint[] SwappedWords { get { return code_swapped; } }
        public Reloctab Reloctab { get { return relocations; } }
        public Symtab Symtab { get { return symbols; } }
        /// <summary>
        /// Both ends of the traced range come from .text; Run keeps starting functions until one
        /// ends at or past EndPoint.
        /// </summary>
        public uint EntryPoint { get { return sections[0].AddressStart; } }
        public uint EndPoint { get { return sections[0].AddressEnd; } }
		public bool IgnoreReferenceBounds { get { return ignore_reference_bounds; } set { ignore_reference_bounds = value; } }
		public uint ImageFloor { get { return EntryPoint; } }
		/// <summary>
		/// The image spans .text start through .bss end, so bss addresses count as inside the image
		/// even though no code words back them.
		/// </summary>
		public uint ImageCeiling { get { return sections[3].AddressEnd; } }
		public uint ReferenceFloor { get { return mem_reference_min; } set { mem_reference_min = value; } }
		public uint ReferenceCeiling { get { return mem_reference_max; } set { mem_reference_max = value; } }
		/// <summary>
		/// Builds a new array each time, so callers can hold or reorder it without touching the
		/// table itself.
		/// </summary>
		public Function[] Functions
		{
			get
			{
				Function[] ret = new Function[functions.Count];
				functions.Values.CopyTo(ret, 0);
				return ret;
			}
		}
		public SYRIRIA.Elf.Symbol[] Symbols { get { return symbols.Symbols; } }
		public Relocation[] Relocations
		{
			get
			{
				Relocation[] ret = new Relocation[relocations.Count];
				relocations.Values.CopyTo(ret, 0);
				return ret;
			}
		}
		
		/// <summary>
		/// Setters and modifiers
		/// </summary>
		public void SetEntryPoint(uint address) { sections[0].AddressStart = address; }
		public uint GetTextSize() { return sections[0].Size; }
		public void SetTextSize(uint size) { sections[0].Size = size; }
		/// <summary>
		/// Each setter moves its section's start to the previous section's end, so calling them out
		/// of order leaves stale starts.
		/// </summary>
		public void SetDataSize(uint size) { sections[1].AddressStart = sections[0].AddressEnd; sections[1].Size = size; }
		public void SetRodataSize(uint size) { sections[2].AddressStart = sections[1].AddressEnd; sections[2].Size = size; }
		public void SetBssSize(uint size) { sections[3].AddressStart = sections[2].AddressEnd; sections[3].Size = size; }
		/// <summary>
		/// Needs at least four entries in text, data, rodata, bss order; the calls run in that
		/// order so each start reads an already placed predecessor.
		/// </summary>
		public void SetSectionSizes(uint[] sizes) { SetTextSize(sizes[0]); SetDataSize(sizes[1]); SetRodataSize(sizes[2]); SetBssSize(sizes[3]); }
		/// <summary>
		/// Sums only the first three sections and leaves out .bss; with sizes {0x100, 0x20, 0x40,
		/// 0x10} this gives 0x160, while GetImageSize gives 0x170.
		/// </summary>
		public uint GetBinarySize()
		{
            uint size = 0x0;
			for(int i = 0; i < 3; i++)
				size += sections[i].Size;
			return size;
		}
		
		public uint GetImageSize()
		{
			uint size = 0x0;
			for(int i = 0; i < 4; i++)
				size += sections[i].Size;
			return size;
		}
		
		/// <summary>
		/// Bytes are combined most significant first, so 27 BD FF E8 becomes 0x27BDFFE8; one to
		/// three trailing bytes past the last full word are dropped because the array length is
		/// rounded down and the loop stops at i + 4 &gt; Length.
		/// </summary>
		public void LoadFile(string path)
		{
			filename = path;
			code = System.IO.File.ReadAllBytes(filename);
			code_swapped = new uint[code.Length / 4];
			for(int i = 0; i + 4 <= code.Length; i += 4)
				code_swapped[i / 4] = (uint)(
					(code[i] << 24) |
					(code[i+1] << 16) |
					(code[i+2] << 8) |
					code[i+3]);
		}
		
		/// <summary>
		/// Same big-endian conversion as LoadFile, but the array passed in is stored as code itself
		/// and no filename is kept.
		/// </summary>
		public void SetData(byte[] data)
		{
			code = data;
			code_swapped = new uint[code.Length / 4];
			for(int i = 0; i + 4 <= code.Length; i += 4)
				code_swapped[i / 4] = (uint)(
					(code[i] << 24) |
					(code[i+1] << 16) |
					(code[i+2] << 8) |
					code[i+3]);
		}
       
        /// <summary>
        /// The generated name is "func_" plus eight uppercase hex digits, so 0x80001234 gives
        /// func_80001234; targets outside ImageFloor..ImageCeiling are also flagged IsExternal.
        /// </summary>
        public SYRIRIA.Elf.Symbol AddFunctionSymbol(uint address)
        {
            SYRIRIA.Elf.Symbol sym = new SYRIRIA.Elf.Symbol(address, string.Format("func_{0:X8}", address), SYRIRIA.Elf.Symbol.FlagValues.IsFunction);
			if(!IsWithinImage(address))
				sym.Flags |= SYRIRIA.Elf.Symbol.FlagValues.IsExternal;
            symbols.Add(sym);
            return sym;
        }

        /// <summary>
        /// This overload passes flags of 0, so unlike the unnamed one the symbol is not marked
        /// IsFunction; only IsExternal may be added.
        /// </summary>
        public SYRIRIA.Elf.Symbol AddFunctionSymbol(uint address, string name)
        {
            SYRIRIA.Elf.Symbol sym = new SYRIRIA.Elf.Symbol(address, name, 0);
			if(!IsWithinImage(address))
				sym.Flags |= SYRIRIA.Elf.Symbol.FlagValues.IsExternal;
            symbols.Add(sym);
            return sym;
        }
        
        /// <summary>
        /// Branch labels are "$L" plus eight hex digits and carry IsAuto, never IsExternal,
        /// whatever the address.
        /// </summary>
        public SYRIRIA.Elf.Symbol AddBranchSymbol(uint address)
        {
            SYRIRIA.Elf.Symbol sym = new SYRIRIA.Elf.Symbol(address, string.Format("$L{0:X8}", address), SYRIRIA.Elf.Symbol.FlagValues.IsAuto);
            symbols.Add(sym);
            return sym;
        }
        
        /// <summary>
        /// Relocations are keyed by the address of the instruction they patch, and assigning
        /// through the indexer replaces any relocation already at that address.
        /// </summary>
        public void AddRelocation(SYRIRIA.Elf.Relocation r, SYRIRIA.Elf.Symbol s)
        {
        	relocations[r.Location] = r;
        }
        
        public SYRIRIA.Elf.Symbol AddReferenceSymbol(uint address)
        {
            SYRIRIA.Elf.Symbol sym = new SYRIRIA.Elf.Symbol(address, string.Format("data_{0:X8}", address), SYRIRIA.Elf.Symbol.FlagValues.IsAuto);
            symbols.Add(sym);
            return sym;
        }
        
        /// <summary>
        /// Example: lui at 0x80000010 loading 0x8001 and addiu at 0x80000018 adding 0x0120 give
        /// address 0x80010120; an R_MIPS_HI16 goes at 0x80000010, an R_MIPS_LO16 at 0x80000018,
        /// both naming data_80010120.
        /// </summary>
        public void AddHiLoPair(uint address, uint hiaddr, uint loaddr)
        {
        	SYRIRIA.Elf.Symbol sym = new SYRIRIA.Elf.Symbol(address, string.Format("data_{0:X8}", address), SYRIRIA.Elf.Symbol.FlagValues.IsAuto);
        	SYRIRIA.Elf.Relocation rhi = new SYRIRIA.Elf.Relocation(ABI.Relocations.R_MIPS_HI16, hiaddr, sym.Name);
        	SYRIRIA.Elf.Relocation rlo = new SYRIRIA.Elf.Relocation(ABI.Relocations.R_MIPS_LO16, loaddr, sym.Name);

        	relocations.Add(hiaddr, rhi);
        	relocations.Add(loaddr, rlo);
        	symbols.Add(sym);
        }
        
        /// <summary>
        /// Load a known instruction word from disk
        /// </summary>
        public uint ReadInsnWordAt(uint address)
        {
            // Entry 0x80000000 and address 0x80000010 give index 4; an address below EntryPoint
            // wraps in uint arithmetic to an index past the end of the array.
            return code_swapped[(address-EntryPoint)/4];
        }
        
        public bool DoOp(TraceHead head, Instruction insn)
        {
        	// r0 shall be cleared after every instruction for defined behavior throughout
        	// the disassembler, making detection simpler and more scalable for this purpose.
        	head.Regs.gpr[0].Value = 0;
        	// The full instruction is handed to the primary-opcode handler, which may forward to a
        	// second-level table.
        	return ops_main[insn.Opcode](head, insn);
        }
        
        /// <summary>
        /// Floor is inclusive and ceiling exclusive; with IgnoreReferenceBounds set, every address
        /// qualifies.
        /// </summary>
        public bool IsReferenceCandidate(uint address)
        {
        	if(IgnoreReferenceBounds)
        		return true;
        	else if(address >= ReferenceFloor && address < ReferenceCeiling)
        		return true;
        	
        	return false;
        }
        
        /// <summary>
        /// In range means from .text start up to, but not including, .bss end.
        /// </summary>
        public bool IsWithinImage(uint address)
        {
			if(address < sections[0].AddressStart ||
			   address >= sections[3].AddressEnd)
				return false;
			return true;
        }
        
        public SYRIRIA.Elf.Symbol GetSymbol(uint address) { return symbols.GetByAddress(address); }
        public SYRIRIA.Elf.Symbol GetSymbol(string name) { return symbols.GetByName(name); }
        /// <summary>
        /// Sections are checked in index order and the first containing the address wins; a section
        /// of size 0 never matches, and an address outside all of them gives null.
        /// </summary>
        public SYRIRIA.Elf.Section GetSection(uint address)
        {
        	foreach(SYRIRIA.Elf.Section sec in sections)
        	{
        		if(sec.AddressEnd > address && sec.AddressStart <= address)
        			return sec;
        	}
        	return null;
        }
        
        /// <summary>
        /// Gives every traced function a func_ symbol when the address lookup throws
        /// KeyNotFoundException; symbols already present at a start address are left as they are.
        /// </summary>
        private void PostProcess()
        {
        	// Ensure that all functions have symbols
        	foreach(Function fn in functions.Values)
        	{
        		try
        		{
        			symbols.GetByAddress(fn.AddressStart);
        		}
        		catch(System.Collections.Generic.KeyNotFoundException)
        		{
        			symbols.Add(new SYRIRIA.Elf.Symbol(fn.AddressStart, string.Format("func_{0:X8}", fn.AddressStart), SYRIRIA.Elf.Symbol.FlagValues.IsFunction));
        		}
        	}
        }
        
        /// <summary>
        /// Adds a func_ symbol for each function whose start address lookup returns null.
        /// </summary>
        public void NameFunctions()
        {
        	SYRIRIA.Elf.Symbol sym;
        	foreach(Function fn in functions.Values)
        	{
        		if(symbols.GetByAddress(fn.AddressStart) == null)
        		{
        			sym = new SYRIRIA.Elf.Symbol(fn.AddressStart, string.Format("func_{0:X8}", fn.AddressStart), SYRIRIA.Elf.Symbol.FlagValues.IsFunction);
        			symbols.Add(sym);
        		}
        	}
        }
                
        /// <summary>
        /// Run a trace within the bounds of the image.
        /// Functions are traced one after another, starting at the entry point,
        /// until the end of the text section is reached.
        /// </summary>
        public void Run()
        {
            uint curTarget = EntryPoint;
            Function fn;
            
            // A do-while, so at least one function is traced even when .text has size 0.
            do
            {
			    fn = new Function();
			    fn.AddressStart = curTarget;
			    
			    TraceHead t = new TraceHead(this, curTarget);
			    t.Function = fn;
			    // The function is registered before tracing so it is in the table while the head
			    // runs.
			    functions.Add(fn);
			    
			    t.Run();
			
			    fn.Finalize(t.PC);
			    // The next function begins wherever this head stopped, so functions are laid out
			    // back to back with no gap skipped.
			    curTarget = t.PC;
            } while(fn.AddressEnd < EndPoint);
            
            PostProcess();
        }
        
        /// <summary>
        /// Instruction Handlers
        /// </summary>
        public bool SW(TraceHead head, Instruction insn)
        {
        	// Stays 0 when the base register's value is unknown, in which case no store is noted.
        	uint eff_ea = 0x0;

			// Saving RA goes to the stack tracker with its signed offset; it skips the
			// effective-address check but still reaches the SP case below.
			if(insn.RT == RegShorthand.RA)
			{
				head.Function.Stack.NoteWriteRA((short)insn.Immediate, head.PC, insn);
			}
			else if(head.Regs.gpr[insn.Base].State == RegisterState.Defined)
			{
				// The immediate is sign-extended and added in 64 bits before truncation: base
				// 0x80010000 with 0xFFF8 (-8) gives 0x8000FFF8.
				eff_ea = (uint)((long)head.Regs.gpr[insn.Base].Value + (short)insn.Immediate);
				head.NoteStore(eff_ea);
			}
			
			// Stores relative to SP are recorded as register saves at that offset, RA included.
			if(insn.Base == RegShorthand.SP)
			{
				head.Function.Stack.NoteWriteReg((short)insn.Immediate, (int)insn.RT, head);
			}
			
			// Both registers are only read; RegisterState.Keep leaves their values and states as
			// they were.
			head.Regs.ReadyGprOperation(insn.Base, insn, InsnID.SW, RegisterState.Keep, RegUse.Read);
			head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.SW, RegisterState.Keep, RegUse.Read);
			return true;
        }

        public bool LW(TraceHead head, Instruction insn)
        {
        	// Same address handling as SW, but a known address is noted as a read.
        	uint eff_ea = 0x0;
        	
			if(insn.RT == RegShorthand.RA)
			{
				head.Function.Stack.NoteReadRA((short)insn.Immediate, head.PC, insn);
			}
			else if(head.Regs.gpr[insn.Base].State == RegisterState.Defined)
			{
				eff_ea = (uint)((long)head.Regs.gpr[insn.Base].Value + (short)insn.Immediate);
				head.NoteRead(eff_ea);
			}
			
			head.Regs.ReadyGprOperation(insn.Base, insn, InsnID.LW, RegisterState.Keep, RegUse.Read);
			// The loaded value is not modeled, so RT becomes Usable, written but without a known
			// value.
			head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.LW, RegisterState.Usable, RegUse.Write);
			return true;
		}

        public bool ADDU(TraceHead head, Instruction insn)
        {
            uint result = 0;
            
			// Both sources are marked read before RD is written, which also covers RD being one of
			// the sources.
			head.Regs.ReadyGprOperation(insn.RS, insn, InsnID.ADDU, RegisterState.Keep, RegUse.Read);
			head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.ADDU, RegisterState.Keep, RegUse.Read);
            if(head.Regs.gpr[insn.RS].State == RegisterState.Defined &&
              head.Regs.gpr[insn.RT].State == RegisterState.Defined)
            {
            	// The sum wraps modulo 2^32, so 0xFFFFFFFF plus 2 gives 1.
            	result = (uint)head.Regs.gpr[insn.RS].Value + (uint)head.Regs.gpr[insn.RT].Value;
				head.Regs.ReadyGprOperation(insn.RD, insn, InsnID.ADDU, RegisterState.Defined, RegUse.Write);
				head.Regs.gpr[insn.RD].Value = result;
            }
            else
            {
				// When either source is unknown RD is still marked written, but as Usable with no
				// value.
				head.Regs.ReadyGprOperation(insn.RD, insn, InsnID.ADDU, RegisterState.Usable, RegUse.Write);
            }
			return true;
        }
        
		public bool ADD(TraceHead head, Instruction insn)
		{
			// Overflow traps are not modeled, so ADD shares ADDU's handling and is recorded as
			// ADDU.
			return ADDU(head, insn);
		}

        public bool LUI(TraceHead head, Instruction insn)
		{
			head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.LUI, RegisterState.Defined, RegUse.Write);
			// The immediate fills the upper halfword: 0x8001 gives 0x80010000; the register's
			// InstructionID of LUI is what ADDIU later checks to form a HI/LO pair.
			head.Regs.gpr[insn.RT].Value = insn.Immediate << 16;
			return true;
		}
		
		/// <summary>
		/// Unlike ADDIU this never treats SP adjustments as stack requests and never forms HI/LO
		/// pairs; it is recorded as ADDIU.
		/// </summary>
		public bool ADDI(TraceHead head, Instruction insn)
		{
			bool defined = false;
			uint result = 0x0;
			
			// Because we don't care about overflow, ADDI and ADDIU are the same
			if(head.Regs.gpr[insn.RS].State == RegisterState.Defined)
			{
				result = (uint)((long)head.Regs.gpr[insn.RS].Value + (short)insn.Immediate);
				defined = true;
			}
			head.Regs.ReadyGprOperation(insn.RS, insn, InsnID.ADDIU, RegisterState.Keep, RegUse.Read);
            
            if(defined)
            	head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.ADDIU, RegisterState.Defined, RegUse.Write);
            else
            	head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.ADDIU, RegisterState.Usable, RegUse.Write);
            if(defined)
            	head.Regs.gpr[insn.RT].Value = result;
			return true;
		}
		
		/// <summary>
		/// Crucial in stack analysis
		/// </summary>
		public bool ADDIU(TraceHead head, Instruction insn)
		{
        	bool defined = false;
        	uint result = 0x0;
			if(insn.RS == RegShorthand.SP && insn.RT == RegShorthand.SP)
			{
				short adj = (short)insn.Immediate;
				head.Function.Stack.StackRequest(adj, head.PC, insn);
			}
			else
			{
				// Because we don't care about overflow, ADDI and ADDIU are the same
				if(head.Regs.gpr[insn.RS].State == RegisterState.Defined)
				{
					result = (uint)((long)head.Regs.gpr[insn.RS].Value + (short)insn.Immediate);
					defined = true;
				}
				
				// if a reference candidate built from a LUI, create a HiLo pair
				if(defined && head.Regs.gpr[insn.RS].InstructionID == InsnID.LUI && IsReferenceCandidate(result))
				{
					head.Tracer.AddHiLoPair(result, (uint)head.Regs.gpr[insn.RS].PC, head.PC);
				}
				
				head.Regs.ReadyGprOperation(insn.RS, insn, InsnID.ADDIU, RegisterState.Keep, RegUse.Read);
				
				if(defined)
					head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.ADDIU, RegisterState.Defined, RegUse.Write);
				else
					head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.ADDIU, RegisterState.Usable, RegUse.Write);
					
				// Value is written after ReadyGprOperation marks RT defined, the same order as the
				// other handlers use.
				if(defined)
					head.Regs.gpr[insn.RT].Value = result;
			}
			return true;
		}
		
        /// <summary>
        /// RT is the source and RD the destination; a defined source gives a defined shifted
        /// result.
        /// </summary>
        public bool SLL(TraceHead head, Instruction insn)
        {
        	head.Regs.ReadyGprOperation(insn.RT, insn, InsnID.SLL, RegisterState.Keep, RegUse.Read);
        	if(head.Regs.gpr[insn.RT].State == RegisterState.Defined)
        	{
        		head.Regs.ReadyGprOperation(insn.RD, insn, InsnID.SLL, RegisterState.Defined, RegUse.Write);
        		head.Regs.gpr[insn.RD].Value = head.Regs.gpr[insn.RT].Value << (int)insn.ShAmt;
        	}
        	else
        	{
        		head.Regs.ReadyGprOperation(insn.RD, insn, InsnID.SLL, RegisterState.Usable, RegUse.Write);
        	}
        	return true;
        }
        
        public bool JAL(TraceHead head, Instruction insn)
        {
        	// The delay slot runs before the jump's own effects; if that fails the handler returns
        	// false without touching RA.
        	if(!head.ProcessDelaySlot())
        		return false;
        	
        	head.Regs.ReadyGprOperation(RegShorthand.RA, insn, InsnID.JAL, RegisterState.Defined, RegUse.Write);
        	// The return address skips the jal and its delay slot: a jal at 0x80000100 sets
        	// 0x80000108.
        	head.Regs.gpr[RegShorthand.RA].Value = head.PC + 8;
        	// The call target combines insn.Target with the head's current PcSegment.
        	head.NoteFunctionCall(insn.Target | head.PcSegment);
        	
        	// Return value registers are set by the callee
        	foreach(uint reg in new uint[] { RegShorthand.V0, RegShorthand.V1 })
        		head.Regs.ReadyGprOperation(reg, insn, InsnID.JAL, RegisterState.Usable, RegUse.Implicit);
        	
        	// Caller-saved registers are clobbered by the call
        	foreach(uint reg in new uint[] { RegShorthand.AT, RegShorthand.A0, RegShorthand.A1, RegShorthand.A2,
        		RegShorthand.A3, RegShorthand.T0, RegShorthand.T1, RegShorthand.T2, RegShorthand.T3, RegShorthand.T4,
        		RegShorthand.T5, RegShorthand.T6, RegShorthand.T7, RegShorthand.T8, RegShorthand.T9, RegShorthand.RA })
        		head.Regs.ReadyGprOperation(reg, insn, InsnID.JAL, RegisterState.Undefined, RegUse.Implicit);
        	
        	head.AdvancePC();
        	return true;
        }
        
        /// <summary>
        /// A plain jump records its target and sets it as the function's MaxAddress, the value JR
        /// compares against to decide whether a return ends the function.
        /// </summary>
        public bool J(TraceHead head, Instruction insn)
        {
        	if(!head.ProcessDelaySlot())
        		return false;
        	
        	head.Function.MaxAddress = insn.Target | head.PcSegment;
        	head.NoteJump(insn.Target | head.PcSegment);
        	head.AdvancePC();
        	return true;
        }
        
        public bool JR(TraceHead head, Instruction insn)
        {
        	bool keep_going = true;
        	if(!head.ProcessDelaySlot())
        		return false;
        	
        	// Only jr ra ends the function, and only where no branch reaches past the return and its
        	// delay slot. A jump through any other register, such as a jump table, lets the trace
        	// continue.
        	if(insn.RS == RegShorthand.RA)
        	{
        		head.Function.AddReturnAddress(head.PC);
        		// Example: jr ra at 0x80000200 ends the function if MaxAddress is below
        		// 0x80000208; with MaxAddress 0x80000240, set by a branch or jump past it, the
        		// trace continues.
        		if(head.Function.MaxAddress < head.PC + 8)
        			keep_going = false;
        	}
        	// The source register is recorded under the JALR instruction ID.
        	head.Regs.ReadyGprOperation(insn.RS, insn, InsnID.JALR, RegisterState.Keep, RegUse.Read);
        	head.AdvancePC();
        	return keep_going;
        }
        
        /// <summary>
        /// The link register RD receives PC + 8, but unlike JAL no call is noted and no registers
        /// are treated as clobbered.
        /// </summary>
        public bool JALR(TraceHead head, Instruction insn)
        {
        	if(!head.ProcessDelaySlot())
        		return false;
        	
        	head.Regs.ReadyGprOperation(insn.RS, insn, InsnID.JALR, RegisterState.Keep, RegUse.Read);
        	head.Regs.ReadyGprOperation(insn.RD, insn, InsnID.JALR, RegisterState.Defined, RegUse.Write);
        	head.Regs.gpr[insn.RD].Value = head.PC + 8;
        	head.AdvancePC();
        	return true;
        }
        
        public bool BEQ(TraceHead head, Instruction insn)
        {
        	InsnID id = InsnID.BEQ;
        	// The target is captured before BranchPrerequisite runs; when the prerequisite fails,
        	// nothing is noted and false is returned.
        	uint target = head.CurBranchTarget;
        	if(!head.BranchPrerequisite())
        		return false;
        	
        	// The branch target is recorded on the head; both operands are only read, so their
        	// states are kept.
        	head.NoteBranchTarget(target);
        	head.Regs.ReadyGprOperation(insn.RS, insn, id, RegisterState.Keep, RegUse.Read);
        	head.Regs.ReadyGprOperation(insn.RT, insn, id, RegisterState.Keep, RegUse.Read);
        	head.AdvancePC();
        	return true;
        }
        
        public bool BNE(TraceHead head, Instruction insn)
        {
        	InsnID id = InsnID.BNE;
        	// Handled exactly as BEQ; which way the branch goes is not evaluated, only its target
        	// recorded.
        	uint target = head.CurBranchTarget;
        	if(!head.BranchPrerequisite())
        		return false;
        	
        	head.NoteBranchTarget(target);
        	head.Regs.ReadyGprOperation(insn.RS, insn, id, RegisterState.Keep, RegUse.Read);
        	head.Regs.ReadyGprOperation(insn.RT, insn, id, RegisterState.Keep, RegUse.Read);
        	head.AdvancePC();
        	return true;
        }
        
        public bool BGEZ(TraceHead head, Instruction insn)
        {
        	InsnID id = InsnID.BGEZ;
        	// Single-operand branch: only RS is read, and the target is taken and noted as in BEQ.
        	uint target = head.CurBranchTarget;
        	if(!head.BranchPrerequisite())
        		return false;
        	
        	head.NoteBranchTarget(target);
        	head.Regs.ReadyGprOperation(insn.RS, insn, id, RegisterState.Keep, RegUse.Read);
        	head.AdvancePC();
        	return true;
        }
        
        public bool BLEZ(TraceHead head, Instruction insn)
        {
        	InsnID id = InsnID.BLEZ;
        	// Same as BGEZ with the opposite condition, which the tracer does not evaluate.
        	uint target = head.CurBranchTarget;
        	if(!head.BranchPrerequisite())
        		return false;
        	
        	head.NoteBranchTarget(target);
        	head.Regs.ReadyGprOperation(insn.RS, insn, id, RegisterState.Keep, RegUse.Read);
        	head.AdvancePC();
        	return true;
        }
    }
}

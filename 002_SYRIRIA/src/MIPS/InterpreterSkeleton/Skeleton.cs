/*
 * Decodes one instruction at a time by walking nested tables of parameterless handler delegates,
 * then runs the handler it finds. An execute call stores the current instruction in a shared field
 * and indexes the 64-entry main table with its Opcode. Some main, COP0 and COP1 slots hold private
 * bridge methods instead of host handlers; each bridge reads more bits of the same stored
 * instruction and looks up a further table, so a single call can pass through up to three lookups.
 * Hosts fill the tables through per-opcode properties, bulk setters or merging whole arrays, and
 * every lookup ends in the same null-aware invoke step.
 */
using System;
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.InterpreterSkeleton
{
   /// <summary>
   /// Tables are protected, so a derived class can read or replace the arrays directly; the public
   /// properties only ever write into the arrays created by the constructor.
   /// </summary>
   public class Skeleton
   {
      /// <summary>
      /// Holds the instruction being decoded; the bridges and any host handler read it while the
      /// handler chain runs, so it must be set before dispatch starts and is overwritten by the
      /// next execute call, including one made from inside a handler.
      /// </summary>
      private Instruction _instruction;

      /// <summary>
      /// Indexed by the instruction's Opcode value; slots 0, 1, 16 and 17 carry the bridge methods
      /// into the SPECIAL, REGIMM, COP0 and COP1 tables unless the host replaces them.
      /// </summary>
      protected InstructionHandler[] ops_main;    // 64 entry
      protected InstructionHandler[] ops_special; // 64 entry
      /// <summary>
      /// Sized to match the five-bit mask the REGIMM bridge applies, so every index it computes
      /// stays in range.
      /// </summary>
      protected InstructionHandler[] ops_regimm;  // 32 entry
      /// <summary>
      /// Reached only through COP0 slot 16, which holds the bridge that indexes this table with the
      /// Func value.
      /// </summary>
      protected InstructionHandler[] ops_tlb;     // 64 entry
      /// <summary>
      /// Indexed by bits 21 to 25 of the instruction word, so its 32 entries cover every value the
      /// mask can yield.
      /// </summary>
      protected InstructionHandler[] ops_cop0;    // 32 entry
      protected InstructionHandler[] ops_cop1;    // 32 entry
      /// <summary>
      /// The BC bridge masks two bits, giving indexes 0 to 3 that exactly fill this table.
      /// </summary>
      protected InstructionHandler[] ops_cop1_bc; // 4 entry
      /// <summary>
      /// The S, D, W and L tables are chosen by COP1 slots 16, 17, 20 and 21 respectively, each
      /// indexed by the Func value.
      /// </summary>
      protected InstructionHandler[] ops_cop1_s;  // 64 entry
      protected InstructionHandler[] ops_cop1_d;  // 64 entry
      protected InstructionHandler[] ops_cop1_w;  // 64 entry
      protected InstructionHandler[] ops_cop1_l;  // 64 entry

      /// <summary>
      /// Runs whenever a lookup at any level finds a null entry, before the optional exception is
      /// thrown.
      /// </summary>
      private InstructionHandler _default_handler;

      public Instruction Instruction
      {
         get { return _instruction; }
         set { _instruction = value; }
      }

      /// <summary>
      /// When true, which is the initial value, an empty table slot ends dispatch with an
      /// UnhandledOpcodeException; when false, dispatch just returns after the default handler, if
      /// any, has run.
      /// </summary>
      public bool ThrowException
      {
         get { return _throw_exception; }
         set { _throw_exception = value; }
      }

      /// <summary>
      /// Read only by ResetJumpTables, where it decides whether the main, COP0 and COP1 tables get
      /// the bridge entries.
      /// </summary>
      private bool _custom_jump_tables;

      public bool CustomJumpTables
      {
         get { return _custom_jump_tables; }
         set { _custom_jump_tables = value; }
      }

      /// <summary>
      /// Copies only non-null entries from input into the live table, so a partial array adds
      /// handlers without clearing the ones already set, and the table object itself is never
      /// replaced.
      /// </summary>
      private void MergeInstructionHandlers(InstructionHandler[] input, InstructionHandler[] output)
      {
         // Bounding by the shorter length means a short input only touches its leading slots and a
         // long input's extra entries are ignored; for a 70-entry array given to the 64-entry main
         // table, entries 0 to 63 are considered.
         for (int x = 0; x < Math.Min(input.Length, output.Length); x++)
         {
            // A null in the input keeps the existing handler rather than removing it, so merging
            // cannot clear a slot; removing one needs the matching single-opcode property or
            // direct array access.
            if (input[x] != null)
               output[x] = input[x];
         }
      }

      /// <summary>
      /// The getter returns the live array, so writing to its elements changes dispatch
      /// immediately, while assigning to the property merges through MergeInstructionHandlers and
      /// never swaps the array.
      /// </summary>
      public InstructionHandler[] OpcodesMain
      {
         get { return ops_main; } set { MergeInstructionHandlers(value, ops_main); } 
      }

      public InstructionHandler[] OpcodesSpecial
      {
         get { return ops_special; } set { MergeInstructionHandlers(value, ops_special); } 
      }

      public InstructionHandler[] OpcodesRegimm
      {
         get { return ops_regimm; } set { MergeInstructionHandlers(value, ops_regimm); } 
      }

      public InstructionHandler[] OpcodesTlb
      {
         get { return ops_tlb; } set { MergeInstructionHandlers(value, ops_tlb); } 
      }

      public InstructionHandler[] OpcodesCop0
      {
         get { return ops_cop0; } set { MergeInstructionHandlers(value, ops_cop0); } 
      }

      public InstructionHandler[] OpcodesCop1
      {
         get { return ops_cop1; } set { MergeInstructionHandlers(value, ops_cop1); } 
      }

      public InstructionHandler[] OpcodesCop1_BC
      {
         get { return ops_cop1_bc; } set { MergeInstructionHandlers(value, ops_cop1_bc); } 
      }

      public InstructionHandler[] OpcodesCop1_S
      {
         get { return ops_cop1_s; } set { MergeInstructionHandlers(value, ops_cop1_s); } 
      }

      public InstructionHandler[] OpcodesCop1_D
      {
         get { return ops_cop1_d; } set { MergeInstructionHandlers(value, ops_cop1_d); } 
      }

      public InstructionHandler[] OpcodesCop1_W
      {
         get { return ops_cop1_w; } set { MergeInstructionHandlers(value, ops_cop1_w); } 
      }

      public InstructionHandler[] OpcodesCop1_L
      {
         get { return ops_cop1_l; } set { MergeInstructionHandlers(value, ops_cop1_l); } 
      }

      /// <summary>
      /// Builds every table from scratch, which drops all handlers registered earlier; it must run
      /// before any property or setter below is used, because those index into these arrays and a
      /// null array would throw.
      /// </summary>
      private void ResetJumpTables()
      {
         // With the flag false, the main table gets the SPECIAL, REGIMM, COP0 and COP1 bridges so
         // nested decoding works without any host setup.
         if (!this.CustomJumpTables)
         {
            // Slots 0 and 1 go to the SPECIAL and REGIMM bridges, and slots 16 and 17 to the COP0
            // and COP1 bridges; Op_S, Op_R, Op_COP0 and Op_COP1 read and write these same slots.
            this.ops_main = new InstructionHandler[64];
            this.ops_main[0]  = new InstructionHandler(this._S);
            this.ops_main[1]  = new InstructionHandler(this._R);
            this.ops_main[16] = new InstructionHandler(this._COP0);
            this.ops_main[17] = new InstructionHandler(this._COP1);

            // Slot 8 leads to the BC table, and slots 16, 17, 20 and 21 lead to the S, D, W and L
            // tables.
            this.ops_cop1 = new InstructionHandler[32];
            this.ops_cop1[8]  = new InstructionHandler(this._BC);
            this.ops_cop1[16] = new InstructionHandler(this._FS);
            this.ops_cop1[17] = new InstructionHandler(this._FD);
            this.ops_cop1[20] = new InstructionHandler(this._FW);
            this.ops_cop1[21] = new InstructionHandler(this._FL);

            // Only slot 16 is a bridge here; it leads to the TLB table, while slots 0 and 4 are
            // left for the MFC0 and MTC0 handlers.
            this.ops_cop0 = new InstructionHandler[32];
            this.ops_cop0[16] = new InstructionHandler(this._TLB);
         }
         else
         {
            // These tables start fully empty, so any instruction reaching them finds a null entry
            // unless the host installs its own handlers or bridges.
            this.ops_main = new InstructionHandler[64];
            this.ops_cop1 = new InstructionHandler[32];
            this.ops_cop0 = new InstructionHandler[32];
         }

         // standard jump tables
         this.ops_special = new InstructionHandler[64];
         // Leaf tables are always new arrays whatever the flag is; none of them contains a bridge,
         // so every instruction decoded into them runs a host handler or falls through to the
         // default.
         this.ops_regimm  = new InstructionHandler[32];
         this.ops_cop1_w  = new InstructionHandler[64];
         this.ops_cop1_l  = new InstructionHandler[64];
         this.ops_cop1_s  = new InstructionHandler[64];
         this.ops_cop1_d  = new InstructionHandler[64];
         this.ops_cop1_bc = new InstructionHandler[4];
         this.ops_tlb     = new InstructionHandler[64];
      }

      /// <summary>
      /// Installs one handler for every named opcode across all tables; because it only writes
      /// named slots, the bridge slots are left alone and nested decoding still reaches this
      /// handler, while unnamed slots stay null and go to the default path.
      /// </summary>
      public void SetHandlerForValid(InstructionHandler insnh)
      {
         // Each assignment goes through a property that writes a fixed table slot, so later
         // per-opcode assignments can overwrite individual entries selectively.
         OpJ      = insnh;
         OpJAL    = insnh;
         OpBEQ    = insnh;
         OpBNE    = insnh;
         OpBLEZ   = insnh;
         OpBGTZ   = insnh;
         OpADDI   = insnh;
         OpADDIU  = insnh;
         OpSLTI   = insnh;
         OpSLTIU  = insnh;
         OpANDI   = insnh;
         OpORI    = insnh;
         OpXORI   = insnh;
         OpLUI    = insnh;
         OpBEQL   = insnh;
         OpBNEL   = insnh;
         OpBLEZL  = insnh;
         OpBGTZL  = insnh;
         OpDADDI  = insnh;
         OpDADDIU = insnh;
         OpLDL    = insnh;
         OpLDR    = insnh;
         OpLB     = insnh;
         OpLH     = insnh;
         OpLWL    = insnh;
         OpLW     = insnh;
         OpLBU    = insnh;
         OpLHU    = insnh;
         OpLWR    = insnh;
         OpLWU    = insnh;
         OpSB     = insnh;
         OpSH     = insnh;
         OpSWL    = insnh;
         OpSW     = insnh;
         OpSDL    = insnh;
         OpSDR    = insnh;
         OpSWR    = insnh;
         OpCACHE  = insnh;
         OpLL     = insnh;
         OpLWC1   = insnh;
         OpLDC1   = insnh;
         OpLD     = insnh;
         OpSC     = insnh;
         OpSWC1   = insnh;
         OpSDC1   = insnh;
         OpSD     = insnh;
         OpMFC1   = insnh;
         OpDMFC1  = insnh;
         OpCFC1   = insnh;
         OpMTC1   = insnh;
         OpDMTC1  = insnh;
         OpCTC1   = insnh;
         OpMFC0   = insnh;
         OpMTC0   = insnh;
         OpSLL    = insnh;
         OpSRL    = insnh;
         OpSRA    = insnh;
         OpSLLV   = insnh;
         OpSRLV   = insnh;
         OpSRAV   = insnh;
         OpJR     = insnh;
         OpJALR   = insnh;
         OpSYSCALL= insnh;
         OpBREAK  = insnh;
         OpSYNC   = insnh;
         OpMFHI   = insnh;
         OpMTHI   = insnh;
         OpMFLO   = insnh;
         OpMTLO   = insnh;
         OpDSLLV  = insnh;
         OpDSRLV  = insnh;
         OpDSRAV  = insnh;
         OpMULT   = insnh;
         OpMULTU  = insnh;
         OpDIV    = insnh;
         OpDIVU   = insnh;
         OpDMULT  = insnh;
         OpDMULTU = insnh;
         OpDDIV   = insnh;
         OpDDIVU  = insnh;
         OpADD    = insnh;
         OpADDU   = insnh;
         OpSUB    = insnh;
         OpSUBU   = insnh;
         OpAND    = insnh;
         OpOR     = insnh;
         OpXOR    = insnh;
         OpNOR    = insnh;
         OpSLT    = insnh;
         OpSLTU   = insnh;
         OpDADD   = insnh;
         OpDADDU  = insnh;
         OpDSUB   = insnh;
         OpDSUBU  = insnh;
         OpTEQ    = insnh;
         OpDSLL   = insnh;
         OpDSRL   = insnh;
         OpDSRA   = insnh;
         OpDSLL32 = insnh;
         OpDSRL32 = insnh;
         OpDSRA32 = insnh;
         OpBLTZ   = insnh;
         OpBGEZ   = insnh;
         OpBLTZL  = insnh;
         OpBGEZL  = insnh;
         OpBLTZAL = insnh;
         OpBGEZAL = insnh;
         OpBLTZALL= insnh;
         OpBGEZALL= insnh;
         OpCVT_S_W= insnh;
         OpCVT_D_W= insnh;
         OpCVT_S_L= insnh;
         OpCVT_D_L= insnh;
         OpADD_S  = insnh;
         OpSUB_S  = insnh;
         OpMUL_S  = insnh;
         OpDIV_S  = insnh;
         OpSQRT_S = insnh;
         OpABS_S  = insnh;
         OpMOV_S  = insnh;
         OpNEG_S  = insnh;
         OpROUND_L_S = insnh;
         OpTRUNC_L_S = insnh;
         OpCEIL_L_S  = insnh;
         OpFLOOR_L_S = insnh;
         OpROUND_W_S = insnh;
         OpTRUNC_W_S = insnh;
         OpCEIL_W_S  = insnh;
         OpFLOOR_W_S = insnh;
         OpCVT_D_S = insnh;
         OpCVT_W_S = insnh;
         OpCVT_L_S = insnh;
         OpC_F_S   = insnh;
         OpC_UN_S  = insnh;
         OpC_EQ_S  = insnh;
         OpC_UEQ_S = insnh;
         OpC_OLT_S = insnh;
         OpC_ULT_S = insnh;
         OpC_OLE_S = insnh;
         OpC_ULE_S = insnh;
         OpC_SF_S   = insnh;
         OpC_NGLE_S = insnh;
         OpC_SEQ_S  = insnh;
         OpC_NGL_S  = insnh;
         OpC_LT_S   = insnh;
         OpC_NGE_S  = insnh;
         OpC_LE_S   = insnh;
         OpC_NGT_S  = insnh;
         OpADD_D  = insnh;
         OpSUB_D  = insnh;
         OpMUL_D  = insnh;
         OpDIV_D  = insnh;
         OpSQRT_D = insnh;
         OpABS_D  = insnh;
         OpMOV_D  = insnh;
         OpNEG_D  = insnh;
         OpROUND_L_D = insnh;
         OpTRUNC_L_D = insnh;
         OpCEIL_L_D  = insnh;
         OpFLOOR_L_D = insnh;
         OpROUND_W_D = insnh;
         OpTRUNC_W_D = insnh;
         OpCEIL_W_D  = insnh;
         OpFLOOR_W_D = insnh;
         OpCVT_S_D = insnh;
         OpCVT_W_D = insnh;
         OpCVT_L_D = insnh;
         OpC_F_D   = insnh;
         OpC_UN_D  = insnh;
         OpC_EQ_D  = insnh;
         OpC_UEQ_D = insnh;
         OpC_OLT_D = insnh;
         OpC_ULT_D = insnh;
         OpC_OLE_D = insnh;
         OpC_ULE_D = insnh;
         OpC_SF_D   = insnh;
         OpC_NGLE_D = insnh;
         OpC_SEQ_D  = insnh;
         OpC_NGL_D  = insnh;
         OpC_LT_D   = insnh;
         OpC_NGE_D  = insnh;
         OpC_LE_D   = insnh;
         OpC_NGT_D  = insnh;
         OpBC1F  = insnh;
         OpBC1T  = insnh;
         OpBC1FL = insnh;
         OpBC1TL = insnh;
         OpTLBR  = insnh;
         OpTLBWI = insnh;
         OpTLBWR = insnh;
         OpTLBP  = insnh;
         OpERET  = insnh;
      }

      /// <summary>
      /// Sets one handler for the conditional branches, including the likely forms and the BC1
      /// group; J, JAL, JR, JALR and the REGIMM forms that link keep whatever handler they already
      /// had.
      /// </summary>
      public void SetHandlerForBranch(InstructionHandler insnh)
      {
         OpBC1F  = insnh;
         OpBC1FL = insnh;
         OpBC1T  = insnh;
         OpBC1TL = insnh;
         OpBEQ = insnh;
         OpBEQL = insnh;
         OpBGEZ = insnh;
         OpBGEZL = insnh;
         OpBGTZ = insnh;
         OpBGTZL = insnh;
         OpBLEZ = insnh;
         OpBLEZL = insnh;
         OpBLTZ = insnh;
         OpBLTZL = insnh;
         OpBNE = insnh;
         OpBNEL = insnh;
      }

      public void SetHandlerForLoad(InstructionHandler insnh)
      {
      }

      // special branch opcodes
      public InstructionHandler BridgeSpecial { get { return ops_main[0] ; } set { ops_main[0] = value; } }
      /// <summary>
      /// Shares slot 1 with Op_R; assigning it replaces the REGIMM bridge, so the REGIMM table is
      /// skipped unless the new handler does its own lookup.
      /// </summary>
      public InstructionHandler BridgeRegimm { get { return ops_main[1] ; } set { ops_main[1] = value; } }
      /// <summary>
      /// Shares slot 16 with Op_COP0; replacing it disconnects the COP0 table and through it the
      /// TLB table as well.
      /// </summary>
      public InstructionHandler BridgeCOP0 { get { return ops_main[16]; } set { ops_main[16] = value; } }
      /// <summary>
      /// Shares slot 17 with Op_COP1; replacing it disconnects the COP1 table and with it the BC,
      /// S, D, W and L tables.
      /// </summary>
      public InstructionHandler BridgeCOP1 { get { return ops_main[17]; } set { ops_main[17] = value; } }
      
      /// <summary>
      /// Invoked for a null entry even when an exception follows, so it suits logging or counting;
      /// with ThrowException false it is the only response to an unhandled instruction.
      /// </summary>
      public InstructionHandler OpDefault { get { return _default_handler ; } set { _default_handler = value; } }
      // Take care of SPECIAL and REGIMM opcodes.
      public InstructionHandler Op_S { get { return ops_main[0] ; } set { ops_main[0] = value; } }
      /// <summary>
      /// Another name for slot 1, the same slot as BridgeRegimm.
      /// </summary>
      public InstructionHandler Op_R { get { return ops_main[1] ; } set { ops_main[1] = value; } }

      // branch opcodes
      public InstructionHandler OpJ { get { return ops_main[2] ; } set { ops_main[2] = value; } }
      public InstructionHandler OpJAL { get { return ops_main[3] ; } set { ops_main[3] = value; } }
      public InstructionHandler OpBEQ { get { return ops_main[4] ; } set { ops_main[4] = value; } }
      public InstructionHandler OpBNE { get { return ops_main[5] ; } set { ops_main[5] = value; } }
      public InstructionHandler OpBLEZ { get { return ops_main[6] ; } set { ops_main[6] = value; } }
      public InstructionHandler OpBGTZ { get { return ops_main[7] ; } set { ops_main[7] = value; } }
      // common opcodes
      public InstructionHandler OpADDI { get { return ops_main[8] ; } set { ops_main[8] = value; } }
      public InstructionHandler OpADDIU { get { return ops_main[9] ; } set { ops_main[9] = value; } }
      public InstructionHandler OpSLTI { get { return ops_main[10]; } set { ops_main[10] = value; } }
      public InstructionHandler OpSLTIU { get { return ops_main[11]; } set { ops_main[11] = value; } }
      public InstructionHandler OpANDI { get { return ops_main[12]; } set { ops_main[12] = value; } }
      public InstructionHandler OpORI { get { return ops_main[13]; } set { ops_main[13] = value; } }
      public InstructionHandler OpXORI { get { return ops_main[14]; } set { ops_main[14] = value; } }
      public InstructionHandler OpLUI { get { return ops_main[15]; } set { ops_main[15] = value; } }
      // Take care of COP0 and COP1 opcodes.
      public InstructionHandler Op_COP0 { get { return ops_main[16]; } set { ops_main[16] = value; } }
      public InstructionHandler Op_COP1 { get { return ops_main[17]; } set { ops_main[17] = value; } }

      // branch opcodes (new)
      public InstructionHandler OpBEQL { get { return ops_main[20]; } set { ops_main[20] = value; } }
      public InstructionHandler OpBNEL { get { return ops_main[21]; } set { ops_main[21] = value; } }
      public InstructionHandler OpBLEZL { get { return ops_main[22]; } set { ops_main[22] = value; } }
      public InstructionHandler OpBGTZL { get { return ops_main[23]; } set { ops_main[23] = value; } }
      // common opcodes (new)
      public InstructionHandler OpDADDI { get { return ops_main[24]; } set { ops_main[24] = value; } }
      public InstructionHandler OpDADDIU { get { return ops_main[25]; } set { ops_main[25] = value; } }
      public InstructionHandler OpLDL { get { return ops_main[26]; } set { ops_main[26] = value; } }
      public InstructionHandler OpLDR { get { return ops_main[27]; } set { ops_main[27] = value; } }
      // load opcodes
      public InstructionHandler OpLB { get { return ops_main[32]; } set { ops_main[32] = value; } }
      public InstructionHandler OpLH { get { return ops_main[33]; } set { ops_main[33] = value; } }
      public InstructionHandler OpLWL { get { return ops_main[34]; } set { ops_main[34] = value; } }
      public InstructionHandler OpLW { get { return ops_main[35]; } set { ops_main[35] = value; } }
      public InstructionHandler OpLBU { get { return ops_main[36]; } set { ops_main[36] = value; } }
      public InstructionHandler OpLHU { get { return ops_main[37]; } set { ops_main[37] = value; } }
      public InstructionHandler OpLWR { get { return ops_main[38]; } set { ops_main[38] = value; } }
      public InstructionHandler OpLWU { get { return ops_main[39]; } set { ops_main[39] = value; } }
      // store opcodes
      public InstructionHandler OpSB { get { return ops_main[40]; } set { ops_main[40] = value; } }
      public InstructionHandler OpSH { get { return ops_main[41]; } set { ops_main[41] = value; } }
      public InstructionHandler OpSWL { get { return ops_main[42]; } set { ops_main[42] = value; } }
      public InstructionHandler OpSW { get { return ops_main[43]; } set { ops_main[43] = value; } }
      public InstructionHandler OpSDL { get { return ops_main[44]; } set { ops_main[44] = value; } }
      public InstructionHandler OpSDR { get { return ops_main[45]; } set { ops_main[45] = value; } }
      public InstructionHandler OpSWR { get { return ops_main[46]; } set { ops_main[46] = value; } }
      public InstructionHandler OpCACHE { get { return ops_main[47]; } set { ops_main[47] = value; } }
      public InstructionHandler OpLL { get { return ops_main[48]; } set { ops_main[48] = value; } }
      public InstructionHandler OpLWC1 { get { return ops_main[49]; } set { ops_main[49] = value; } }
      public InstructionHandler OpLDC1 { get { return ops_main[53]; } set { ops_main[53] = value; } }
      public InstructionHandler OpLD { get { return ops_main[55]; } set { ops_main[55] = value; } }
      public InstructionHandler OpSC { get { return ops_main[56]; } set { ops_main[56] = value; } }
      public InstructionHandler OpSWC1 { get { return ops_main[57]; } set { ops_main[57] = value; } }
      public InstructionHandler OpSDC1 { get { return ops_main[61]; } set { ops_main[61] = value; } }
      public InstructionHandler OpSD { get { return ops_main[63]; } set { ops_main[63] = value; } }

      // move control opcodes
      public InstructionHandler OpMFC1 { get { return ops_cop1[0] ; } set { ops_cop1[0] = value; } }
      public InstructionHandler OpDMFC1 { get { return ops_cop1[1] ; } set { ops_cop1[1] = value; } }
      public InstructionHandler OpCFC1 { get { return ops_cop1[2] ; } set { ops_cop1[2] = value; } }
      public InstructionHandler OpMTC1 { get { return ops_cop1[4] ; } set { ops_cop1[4] = value; } }
      public InstructionHandler OpDMTC1 { get { return ops_cop1[5] ; } set { ops_cop1[5] = value; } }
      public InstructionHandler OpCTC1 { get { return ops_cop1[6] ; } set { ops_cop1[6] = value; } }
      /// <summary>
      /// Slot 8 holds the BC bridge by default; assigning here replaces it, and the four BC1
      /// handlers would then no longer be reached.
      /// </summary>
      public InstructionHandler Op_BC { get { return ops_cop1[8] ; } set { ops_cop1[8] = value; } }

      /// <summary>
      /// These four properties alias the bridge slots for the S, D, W and L tables; replacing one
      /// stops lookups into that table.
      /// </summary>
      public InstructionHandler Op_FS { get { return ops_cop1[16]; } set { ops_cop1[16] = value; } }
      public InstructionHandler Op_FD { get { return ops_cop1[17]; } set { ops_cop1[17] = value; } }
      public InstructionHandler Op_FW { get { return ops_cop1[20]; } set { ops_cop1[20] = value; } }
      public InstructionHandler Op_FL { get { return ops_cop1[21]; } set { ops_cop1[21] = value; } }

      public InstructionHandler OpMFC0 { get { return ops_cop0[0] ; } set { ops_cop0[0] = value; } }
      public InstructionHandler OpMTC0 { get { return ops_cop0[4] ; } set { ops_cop0[4] = value; } }

      /// <summary>
      /// Aliases COP0 slot 16, which by default holds the bridge into the TLB table where TLBR
      /// through ERET live.
      /// </summary>
      public InstructionHandler Op_TLB { get { return ops_cop0[16]; } set { ops_cop0[16] = value; } }

      // special opcodes
      public InstructionHandler OpSLL { get { return ops_special[0]; } set { ops_special[0] = value; } }
      public InstructionHandler OpSRL { get { return ops_special[2]; } set { ops_special[2] = value; } }
      public InstructionHandler OpSRA { get { return ops_special[3]; } set { ops_special[3] = value; } }
      public InstructionHandler OpSLLV { get { return ops_special[4]; } set { ops_special[4] = value; } }
      public InstructionHandler OpSRLV { get { return ops_special[6]; } set { ops_special[6] = value; } }
      public InstructionHandler OpSRAV { get { return ops_special[7]; } set { ops_special[7] = value; } }

      public InstructionHandler OpJR { get { return ops_special[8] ; } set { ops_special[8] = value; } }
      public InstructionHandler OpJALR { get { return ops_special[9] ; } set { ops_special[9] = value; } }
      public InstructionHandler OpSYSCALL { get { return ops_special[12]; } set { ops_special[12] = value; } }
      public InstructionHandler OpBREAK { get { return ops_special[13]; } set { ops_special[13] = value; } }
      public InstructionHandler OpSYNC { get { return ops_special[15]; } set { ops_special[15] = value; } }

      public InstructionHandler OpMFHI { get { return ops_special[16]; } set { ops_special[16] = value; } }
      public InstructionHandler OpMTHI { get { return ops_special[17]; } set { ops_special[17] = value; } }

      public InstructionHandler OpMFLO { get { return ops_special[18]; } set { ops_special[18] = value; } }
      public InstructionHandler OpMTLO { get { return ops_special[19]; } set { ops_special[19] = value; } }

      public InstructionHandler OpDSLLV { get { return ops_special[20]; } set { ops_special[20] = value; } }
      public InstructionHandler OpDSRLV { get { return ops_special[22]; } set { ops_special[22] = value; } }
      public InstructionHandler OpDSRAV { get { return ops_special[23]; } set { ops_special[23] = value; } }

      public InstructionHandler OpMULT { get { return ops_special[24]; } set { ops_special[24] = value; } }
      public InstructionHandler OpMULTU { get { return ops_special[25]; } set { ops_special[25] = value; } }
      public InstructionHandler OpDIV { get { return ops_special[26]; } set { ops_special[26] = value; } }
      public InstructionHandler OpDIVU { get { return ops_special[27]; } set { ops_special[27] = value; } }
      public InstructionHandler OpDMULT { get { return ops_special[28]; } set { ops_special[28] = value; } }
      public InstructionHandler OpDMULTU { get { return ops_special[29]; } set { ops_special[29] = value; } }
      public InstructionHandler OpDDIV { get { return ops_special[30]; } set { ops_special[30] = value; } }
      public InstructionHandler OpDDIVU { get { return ops_special[31]; } set { ops_special[31] = value; } }
      public InstructionHandler OpADD { get { return ops_special[32]; } set { ops_special[32] = value; } }
      public InstructionHandler OpADDU { get { return ops_special[33]; } set { ops_special[33] = value; } }

      public InstructionHandler OpSUB { get { return ops_special[34]; } set { ops_special[34] = value; } }
      public InstructionHandler OpSUBU { get { return ops_special[35]; } set { ops_special[35] = value; } }
      public InstructionHandler OpAND { get { return ops_special[36]; } set { ops_special[36] = value; } }
      public InstructionHandler OpOR { get { return ops_special[37]; } set { ops_special[37] = value; } }
      public InstructionHandler OpXOR { get { return ops_special[38]; } set { ops_special[38] = value; } }
      public InstructionHandler OpNOR { get { return ops_special[39]; } set { ops_special[39] = value; } }
      public InstructionHandler OpSLT { get { return ops_special[42]; } set { ops_special[42] = value; } }
      public InstructionHandler OpSLTU { get { return ops_special[43]; } set { ops_special[43] = value; } }
      public InstructionHandler OpDADD { get { return ops_special[44]; } set { ops_special[44] = value; } }
      public InstructionHandler OpDADDU { get { return ops_special[45]; } set { ops_special[45] = value; } }
      public InstructionHandler OpDSUB { get { return ops_special[46]; } set { ops_special[46] = value; } }
      public InstructionHandler OpDSUBU { get { return ops_special[47]; } set { ops_special[47] = value; } }
      public InstructionHandler OpTEQ { get { return ops_special[52]; } set { ops_special[52] = value; } }

      public InstructionHandler OpDSLL { get { return ops_special[56]; } set { ops_special[56] = value; } }
      public InstructionHandler OpDSRL { get { return ops_special[58]; } set { ops_special[58] = value; } }
      public InstructionHandler OpDSRA { get { return ops_special[59]; } set { ops_special[59] = value; } }
      public InstructionHandler OpDSLL32 { get { return ops_special[60]; } set { ops_special[60] = value; } }
      public InstructionHandler OpDSRL32 { get { return ops_special[62]; } set { ops_special[62] = value; } }
      public InstructionHandler OpDSRA32 { get { return ops_special[63]; } set { ops_special[63] = value; } }

      // REGIMM opcodes
      public InstructionHandler OpBLTZ { get { return ops_regimm[0] ; } set { ops_regimm[0] = value; } }
      public InstructionHandler OpBGEZ { get { return ops_regimm[1] ; } set { ops_regimm[1] = value; } }
      public InstructionHandler OpBLTZL { get { return ops_regimm[2]; } set { ops_regimm[2] = value; } }
      public InstructionHandler OpBGEZL { get { return ops_regimm[3]; } set { ops_regimm[3] = value; } }
      /// <summary>
      /// REGIMM indexes come from bits 16 to 20, so a word carrying 17 in that field, as in
      /// 0x00110000 shifted right 16 and masked with 31, lands here.
      /// </summary>
      public InstructionHandler OpBLTZAL { get { return ops_regimm[16]; } set { ops_regimm[16] = value; } }
      public InstructionHandler OpBGEZAL { get { return ops_regimm[17]; } set { ops_regimm[17] = value; } }
      public InstructionHandler OpBLTZALL { get { return ops_regimm[18]; } set { ops_regimm[18] = value; } }
      public InstructionHandler OpBGEZALL { get { return ops_regimm[19]; } set { ops_regimm[19] = value; } }

      // Convert opcodes.
      public InstructionHandler OpCVT_S_W { get { return ops_cop1_w[32] ; } set { ops_cop1_w[32] = value; } }
      /// <summary>
      /// The W and L tables only get named handlers in slots 32 and 33; every other slot starts
      /// null and goes to the default path.
      /// </summary>
      public InstructionHandler OpCVT_D_W { get { return ops_cop1_w[33] ; } set { ops_cop1_w[33] = value; } }
      public InstructionHandler OpCVT_S_L { get { return ops_cop1_l[32] ; } set { ops_cop1_l[32] = value; } }
      public InstructionHandler OpCVT_D_L { get { return ops_cop1_l[33] ; } set { ops_cop1_l[33] = value; } }

      // S opcodes
      public InstructionHandler OpADD_S { get { return ops_cop1_s[0] ; } set { ops_cop1_s[0] = value; } }
      public InstructionHandler OpSUB_S { get { return ops_cop1_s[1] ; } set { ops_cop1_s[1] = value; } }
      public InstructionHandler OpMUL_S { get { return ops_cop1_s[2] ; } set { ops_cop1_s[2] = value; } }
      public InstructionHandler OpDIV_S { get { return ops_cop1_s[3] ; } set { ops_cop1_s[3] = value; } }
      public InstructionHandler OpSQRT_S { get { return ops_cop1_s[4] ; } set { ops_cop1_s[4] = value; } }
      public InstructionHandler OpABS_S { get { return ops_cop1_s[5] ; } set { ops_cop1_s[5] = value; } }
      public InstructionHandler OpMOV_S { get { return ops_cop1_s[6] ; } set { ops_cop1_s[6] = value; } }
      public InstructionHandler OpNEG_S { get { return ops_cop1_s[7] ; } set { ops_cop1_s[7] = value; } }
      public InstructionHandler OpROUND_L_S { get { return ops_cop1_s[8]; } set { ops_cop1_s[8] = value; } }
      public InstructionHandler OpTRUNC_L_S { get { return ops_cop1_s[9]; } set { ops_cop1_s[9] = value; } }
      public InstructionHandler OpCEIL_L_S { get { return ops_cop1_s[10]; } set { ops_cop1_s[10] = value; } }
      public InstructionHandler OpFLOOR_L_S { get { return ops_cop1_s[11]; } set { ops_cop1_s[11] = value; } }
      public InstructionHandler OpROUND_W_S { get { return ops_cop1_s[12]; } set { ops_cop1_s[12] = value; } }
      public InstructionHandler OpTRUNC_W_S { get { return ops_cop1_s[13]; } set { ops_cop1_s[13] = value; } }
      public InstructionHandler OpCEIL_W_S { get { return ops_cop1_s[14]; } set { ops_cop1_s[14] = value; } }
      public InstructionHandler OpFLOOR_W_S { get { return ops_cop1_s[15]; } set { ops_cop1_s[15] = value; } }
      public InstructionHandler OpCVT_D_S { get { return ops_cop1_s[33]; } set { ops_cop1_s[33] = value; } }
      public InstructionHandler OpCVT_W_S { get { return ops_cop1_s[36]; } set { ops_cop1_s[36] = value; } }
      public InstructionHandler OpCVT_L_S { get { return ops_cop1_s[37]; } set { ops_cop1_s[37] = value; } }
      public InstructionHandler OpC_F_S { get { return ops_cop1_s[48]; } set { ops_cop1_s[48] = value; } }
      public InstructionHandler OpC_UN_S { get { return ops_cop1_s[49]; } set { ops_cop1_s[49] = value; } }
      public InstructionHandler OpC_EQ_S { get { return ops_cop1_s[50]; } set { ops_cop1_s[50] = value; } }
      public InstructionHandler OpC_UEQ_S { get { return ops_cop1_s[51]; } set { ops_cop1_s[51] = value; } }
      public InstructionHandler OpC_OLT_S { get { return ops_cop1_s[52]; } set { ops_cop1_s[52] = value; } }
      public InstructionHandler OpC_ULT_S { get { return ops_cop1_s[53]; } set { ops_cop1_s[53] = value; } }
      public InstructionHandler OpC_OLE_S { get { return ops_cop1_s[54]; } set { ops_cop1_s[54] = value; } }
      public InstructionHandler OpC_ULE_S { get { return ops_cop1_s[55]; } set { ops_cop1_s[55] = value; } }
      public InstructionHandler OpC_SF_S { get { return ops_cop1_s[56]; } set { ops_cop1_s[56] = value; } }
      public InstructionHandler OpC_NGLE_S { get { return ops_cop1_s[57]; } set { ops_cop1_s[57] = value; } }
      public InstructionHandler OpC_SEQ_S { get { return ops_cop1_s[58]; } set { ops_cop1_s[58] = value; } }
      public InstructionHandler OpC_NGL_S { get { return ops_cop1_s[59]; } set { ops_cop1_s[59] = value; } }
      public InstructionHandler OpC_LT_S { get { return ops_cop1_s[60]; } set { ops_cop1_s[60] = value; } }
      public InstructionHandler OpC_NGE_S { get { return ops_cop1_s[61]; } set { ops_cop1_s[61] = value; } }
      public InstructionHandler OpC_LE_S { get { return ops_cop1_s[62]; } set { ops_cop1_s[62] = value; } }
      public InstructionHandler OpC_NGT_S { get { return ops_cop1_s[63]; } set { ops_cop1_s[63] = value; } }

      // D opcodes
      public InstructionHandler OpADD_D { get { return ops_cop1_d[0] ; } set { ops_cop1_d[0] = value; } }
      public InstructionHandler OpSUB_D { get { return ops_cop1_d[1] ; } set { ops_cop1_d[1] = value; } }
      public InstructionHandler OpMUL_D { get { return ops_cop1_d[2] ; } set { ops_cop1_d[2] = value; } }
      public InstructionHandler OpDIV_D { get { return ops_cop1_d[3] ; } set { ops_cop1_d[3] = value; } }
      public InstructionHandler OpSQRT_D { get { return ops_cop1_d[4] ; } set { ops_cop1_d[4] = value; } }
      public InstructionHandler OpABS_D { get { return ops_cop1_d[5] ; } set { ops_cop1_d[5] = value; } }
      public InstructionHandler OpMOV_D { get { return ops_cop1_d[6] ; } set { ops_cop1_d[6] = value; } }
      public InstructionHandler OpNEG_D { get { return ops_cop1_d[7] ; } set { ops_cop1_d[7] = value; } }
      public InstructionHandler OpROUND_L_D { get { return ops_cop1_d[8]; } set { ops_cop1_d[8] = value; } }
      public InstructionHandler OpTRUNC_L_D { get { return ops_cop1_d[9]; } set { ops_cop1_d[9] = value; } }
      public InstructionHandler OpCEIL_L_D { get { return ops_cop1_d[10]; } set { ops_cop1_d[10] = value; } }
      public InstructionHandler OpFLOOR_L_D { get { return ops_cop1_d[11]; } set { ops_cop1_d[11] = value; } }
      public InstructionHandler OpROUND_W_D { get { return ops_cop1_d[12]; } set { ops_cop1_d[12] = value; } }
      public InstructionHandler OpTRUNC_W_D { get { return ops_cop1_d[13]; } set { ops_cop1_d[13] = value; } }
      public InstructionHandler OpCEIL_W_D { get { return ops_cop1_d[14]; } set { ops_cop1_d[14] = value; } }
      public InstructionHandler OpFLOOR_W_D { get { return ops_cop1_d[15]; } set { ops_cop1_d[15] = value; } }
      public InstructionHandler OpCVT_S_D { get { return ops_cop1_d[32]; } set { ops_cop1_d[32] = value; } }
      public InstructionHandler OpCVT_W_D { get { return ops_cop1_d[36]; } set { ops_cop1_d[36] = value; } }
      public InstructionHandler OpCVT_L_D { get { return ops_cop1_d[37]; } set { ops_cop1_d[37] = value; } }
      public InstructionHandler OpC_F_D { get { return ops_cop1_d[48]; } set { ops_cop1_d[48] = value; } }
      public InstructionHandler OpC_UN_D { get { return ops_cop1_d[49]; } set { ops_cop1_d[49] = value; } }
      public InstructionHandler OpC_EQ_D { get { return ops_cop1_d[50]; } set { ops_cop1_d[50] = value; } }
      public InstructionHandler OpC_UEQ_D { get { return ops_cop1_d[51]; } set { ops_cop1_d[51] = value; } }
      public InstructionHandler OpC_OLT_D { get { return ops_cop1_d[52]; } set { ops_cop1_d[52] = value; } }
      public InstructionHandler OpC_ULT_D { get { return ops_cop1_d[53]; } set { ops_cop1_d[53] = value; } }
      public InstructionHandler OpC_OLE_D { get { return ops_cop1_d[54]; } set { ops_cop1_d[54] = value; } }
      public InstructionHandler OpC_ULE_D { get { return ops_cop1_d[55]; } set { ops_cop1_d[55] = value; } }
      public InstructionHandler OpC_SF_D { get { return ops_cop1_d[56]; } set { ops_cop1_d[56] = value; } }
      public InstructionHandler OpC_NGLE_D { get { return ops_cop1_d[57]; } set { ops_cop1_d[57] = value; } }
      public InstructionHandler OpC_SEQ_D { get { return ops_cop1_d[58]; } set { ops_cop1_d[58] = value; } }
      public InstructionHandler OpC_NGL_D { get { return ops_cop1_d[59]; } set { ops_cop1_d[59] = value; } }
      public InstructionHandler OpC_LT_D { get { return ops_cop1_d[60]; } set { ops_cop1_d[60] = value; } }
      public InstructionHandler OpC_NGE_D { get { return ops_cop1_d[61]; } set { ops_cop1_d[61] = value; } }
      public InstructionHandler OpC_LE_D { get { return ops_cop1_d[62]; } set { ops_cop1_d[62] = value; } }
      public InstructionHandler OpC_NGT_D { get { return ops_cop1_d[63]; } set { ops_cop1_d[63] = value; } }

      // BC1x opcodes
      public InstructionHandler OpBC1F { get { return ops_cop1_bc[0] ; } set { ops_cop1_bc[0] = value; } }
      /// <summary>
      /// A word with bits 16 and 17 equal to binary 01 selects this slot, and binary 11 selects
      /// OpBC1TL.
      /// </summary>
      public InstructionHandler OpBC1T { get { return ops_cop1_bc[1] ; } set { ops_cop1_bc[1] = value; } }
      public InstructionHandler OpBC1FL { get { return ops_cop1_bc[2]; } set { ops_cop1_bc[2] = value; } }
      public InstructionHandler OpBC1TL { get { return ops_cop1_bc[3]; } set { ops_cop1_bc[3] = value; } }

      // TLB opcodes
      public InstructionHandler OpTLBR { get { return ops_tlb[1]; } set { ops_tlb[1] = value; } }
      public InstructionHandler OpTLBWI { get { return ops_tlb[2]; } set { ops_tlb[2] = value; } }
      public InstructionHandler OpTLBWR { get { return ops_tlb[6]; } set { ops_tlb[6] = value; } }
      public InstructionHandler OpTLBP { get { return ops_tlb[8]; } set { ops_tlb[8] = value; } }
      /// <summary>
      /// The TLB table is sparse: only slots 1, 2, 6, 8 and 24 have named properties, so other Func
      /// values reaching it hit the default path.
      /// </summary>
      public InstructionHandler OpERET { get { return ops_tlb[24]; } set { ops_tlb[24] = value; } }

      /// <summary>
      /// Handlers take no arguments and return nothing; they read operands through the Instruction
      /// property of the Skeleton that called them.
      /// </summary>
      public delegate void InstructionHandler();
      /// <summary>
      /// Set by the field initializer, so it is already true when the constructor builds the
      /// tables.
      /// </summary>
      private bool _throw_exception = true;

      /// <summary>
      /// Raised from the invoke step when no handler is found and ThrowException is true; it
      /// captures the Skeleton and the instruction being decoded when the lookup failed.
      /// </summary>
      public class UnhandledOpcodeException : System.ApplicationException
      {
         private Skeleton _skel;
         private Instruction _insn;

         /// <summary>
         /// Called only from InvokeDelegate, which passes the current instruction and a fixed
         /// message.
         /// </summary>
         public UnhandledOpcodeException(Skeleton skel, Instruction insn, string message) : base(message) 
         {
            _skel = skel; _insn = insn;
         }
      }

      /// <summary>
      /// The single exit point of every lookup: the main step and all bridges pass their table
      /// entry here, so null handling and the exception policy are the same at every decoding
      /// level.
      /// </summary>
      private void InvokeDelegate(InstructionHandler handler)
      {
         if (handler == null)
         {
            // The default handler runs first, so any side effects it has happen even when the
            // exception below is then thrown.
            if (OpDefault != null)
               OpDefault();
            // With the flag off, dispatch returns quietly, and the instruction has effects only if
            // the default handler produced them.
            if (_throw_exception)
               throw new UnhandledOpcodeException(this, _instruction, "Unhandled instruction.");
            else
               return;
         }
         // A non-null entry may be a host handler or another bridge; in the second case this call
         // starts the next lookup on the same stored instruction.
         handler();
      }

      // special branch
      private void _S() { InvokeDelegate(ops_special[this.Instruction.Func]); }
      /// <summary>
      /// Shifts the word right by 16 and keeps five bits, giving 0 to 31 for the 32-entry REGIMM
      /// table; the opcode bits above are masked away and do not affect the index.
      /// </summary>
      private void _R() { InvokeDelegate(ops_regimm[(this.Instruction.Word >> 16) & 31]); }
      /// <summary>
      /// Indexes the 64-entry TLB table with the Func value; reached from COP0 slot 16.
      /// </summary>
      private void _TLB() { InvokeDelegate(ops_tlb[this.Instruction.Func]); }

      // cop1 branch
      private void _FS() { InvokeDelegate(ops_cop1_s [this.Instruction.Func]); }
      /// <summary>
      /// The four format bridges share the same indexing and differ only in the table they read.
      /// </summary>
      private void _FD() { InvokeDelegate(ops_cop1_d [this.Instruction.Func]); }
      private void _FW() { InvokeDelegate(ops_cop1_w [this.Instruction.Func]); }
      private void _FL() { InvokeDelegate(ops_cop1_l [this.Instruction.Func]); }
      /// <summary>
      /// Masks two bits at position 16 to index the 4-entry BC table; for example, 0x00030000 gives
      /// 3, the BC1TL slot.
      /// </summary>
      private void _BC() { InvokeDelegate(ops_cop1_bc[(this.Instruction.Word >> 16) & 3]); }

      // cop0, cop1 branch
      private void _COP0() { InvokeDelegate(ops_cop0[(this.Instruction.Word >> 21) & 31]); }
      /// <summary>
      /// Both coprocessor bridges use bits 21 to 25; for example, 0x02000000 shifted right 21 gives
      /// 16, the COP0 slot that leads on to the TLB table.
      /// </summary>
      private void _COP1() { InvokeDelegate(ops_cop1[(this.Instruction.Word >> 21) & 31]); }

      /// <summary>
      /// Starts dispatch at the main table using the stored instruction's Opcode; it depends on
      /// _instruction being set first, which both Execute overloads do.
      /// </summary>
      private void Step() { InvokeDelegate(ops_main[_instruction.Opcode]); }

      /// <summary>
      /// Stores the given instruction before stepping so that the bridges and host handlers read
      /// this instruction rather than the previous one.
      /// </summary>
      public void Execute(Instruction i)
      {
         _instruction = i;
         this.Step();
      }

      /// <summary>
      /// Wraps the raw word in a new Instruction and stores it before stepping; otherwise it
      /// behaves like the other overload.
      /// </summary>
      public void Execute(uint w)
      {
         _instruction = new Instruction(w);
         this.Step();
      }

      /// <summary>
      /// Tables are built here, so all properties and setters can be used as soon as construction
      /// finishes, and CustomJumpTables still holds its initial false value while this runs.
      /// </summary>
      public Skeleton() { ResetJumpTables(); }
   }
}

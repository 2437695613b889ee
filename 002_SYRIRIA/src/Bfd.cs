/*
 * Binds a few libbfd functions through P/Invoke and mirrors native BFD structures and flag sets in
 * C#. The constructor opens a file for reading with bfd_openr, copies the native bfd structure it
 * gets back into the managed BfdWrapper.Bfd struct, closes the handle, and prints the file name
 * that structure pointed to. The Exception helper turns libbfd's last error code into a thrown
 * exception. Vma and its subclasses wrap 64-bit addresses and sizes with implicit conversions, and
 * the nested Symbol and Section classes hold BFD-shaped fields.
 */
namespace SYRIRIA
{
    using System;
    using System.Data.SQLite;
    using System.Runtime.InteropServices;

    public partial class Bfd
    {
        // wrappers
        public partial class BfdWrapper
        {
            // structs
            [StructLayout(LayoutKind.Sequential)]
            public struct Bfd
            {
                /// <summary>
                /// Sequential layout puts each field right after the previous one, so this order
                /// and each field's size must match the native bfd structure; one wrong field
                /// shifts every later field that PtrToStructure reads.
                /// </summary>
                public uint id;
                public IntPtr filename;
                public IntPtr xvec;
                public IntPtr iostream;
                public IntPtr iovec;
                /// <summary>
                /// Two pointer fields are declared on one line but are still laid out in
                /// declaration order.
                /// </summary>
                public IntPtr lru_prev, lru_next;
                public uint where;
                public uint mtime;
                public uint ifd;
                public uint format;
                public uint direction;
                public uint flags;
                public uint origin;
                public uint proxy_origin;
                /// <summary>
                /// Embedded by value, so the whole hash table structure sits inline between
                /// proxy_origin and sections.
                /// </summary>
                public BfdHashTable hash_table;
                public IntPtr sections;
                public IntPtr section_last;
                public uint section_count;
                public uint start_address;
                public uint symcount;
                /// <summary>
                /// Private fields still take their place in the layout even though nothing outside
                /// the struct can read them.
                /// </summary>
                IntPtr outsymbols;                  
                public uint dynsymcount;
                IntPtr arch_info;
                public IntPtr arelt_data;
                public IntPtr my_archive;
                public IntPtr archive_next;
                public IntPtr archive_head;
                public IntPtr nested_archives;
                public IntPtr next;
                public int archive_pass;
                public IntPtr j;
            }
            /// <summary>
            /// Its fields are private and serve only to give the embedding struct its size and to
            /// place the fields after hash_table at the right offsets.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct BfdHashTable
            {
                IntPtr table;        /* The hash table itself.  */
                IntPtr newfunc;      /* Local newfunc function.  */
                IntPtr memory;       /* What to allocate memory with.  */
                uint size;          /* The size of the hash table vector.  */
                uint count;         /* The number of entries in the table.  */
                uint entsize;       /* The size of an entry.  */
                uint frozen;        /* Whether the table is frozen.  */
            }

            /// <summary>
            /// libbfd's section, relocation and symbol; only passed through, no member is read.
            /// </summary>
            public struct asection { }
            public struct arelent { }
            public struct asymbol { }

            // functions
            [DllImport("libbfd.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr bfd_openr(string path, string target);
            [DllImport("libbfd.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool bfd_close(IntPtr abfd);
            /// <summary>
            /// Returns the code of the latest libbfd failure, which Exception() hands to bfd_errmsg
            /// to get the text.
            /// </summary>
            [DllImport("libbfd.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint bfd_get_error();
            /// <summary>
            /// The text is libbfd's own: Exception() copies it out and never frees it.
            /// </summary>
            [DllImport("libbfd.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr bfd_errmsg(uint ecode);
            /// <summary>
            /// In libbfd this gives the number of bytes needed for a section's relocation pointer
            /// array, which is sized before bfd_canonicalize_reloc fills it. Both return a native long,
            /// which is 32 bits on Windows, so they are declared as int.
            /// </summary>
            [DllImport("libbfd.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int bfd_get_reloc_upper_bound(ref Bfd abfd, ref asection sec);
            /// <summary>
            /// In libbfd this fills the array with the section's relocations and returns how many
            /// it stored, or a negative value on error.
            /// </summary>
            [DllImport("libbfd.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int bfd_canonicalize_reloc(ref Bfd abfd, ref asection sec, ref arelent[] loc, ref asymbol[] syms);
        }

        // wrapper BFD class
        BfdWrapper.Bfd _context;

        /// <summary>
        /// Always throws; the message is libbfd's text for its current error, so call it right
        /// after a failing libbfd call, before another call changes that error.
        /// </summary>
        void Exception()
        {
            throw new Exception(Marshal.PtrToStringAnsi(BfdWrapper.bfd_errmsg(BfdWrapper.bfd_get_error())));
        }

        // Public constructors
        public unsafe Bfd(string path, string target)
        {
            // Opens the file read-only; target names the binary format libbfd should use for it.
            IntPtr bfdptr = BfdWrapper.bfd_openr(path, target);
            if (bfdptr == IntPtr.Zero)
                Exception();
            // Copies the native structure into a managed value, so later changes libbfd makes on
            // its side do not show in this copy.
            object ob = Marshal.PtrToStructure(bfdptr, typeof(BfdWrapper.Bfd));
            // Reads the C string's bytes from the filename pointer up to the first zero byte; this
            // pointer dereference is why the constructor is marked unsafe.
            string s = new string((sbyte*)((BfdWrapper.Bfd)ob).filename);
            // Nothing reads the handle after this, so it and its file are closed here.
            BfdWrapper.bfd_close(bfdptr);
            Console.WriteLine(s);
        }

        // enumerations

        public enum Format
        {
            /// <summary>
            /// Members take the values 0 to 3 in declaration order.
            /// </summary>
            Unknown, Object, Archive, Core
        }
        
        public enum Direction
        {
            None = 0,
            Read = 1,
            Write = 2,
            /// <summary>
            /// Both is Read | Write, 1 | 2 = 3.
            /// </summary>
            Both = 3
        }

        /// <summary>
        /// Every member except the two combined ones at the end is a single bit, so flags combine
        /// with OR and are tested with AND.
        /// </summary>
        public enum Flags {
            NO_FLAGS     = 0x00000000, // no flags

            HAS_RELOC   = 0x00000001,
            EXEC_P      = 0x00000002,
            HAS_LINENO  = 0x00000004,
            HAS_DEBUG   = 0x00000008,
            HAS_SYMS    = 0x00000010,
            HAS_LOCALS  = 0x00000020,
            DYNAMIC     = 0x00000040, 
            WP_TEXT     = 0x00000080,
            D_PAGED      = 0x00000100,
            IS_RELAXABLE = 0x00000200,
            TRADITIONAL_FORMAT = 0x00000400,
            IN_MEMORY   = 0x00000800,
            HAS_LOAD_PAGE = 0x00001000,
            LINKER_CREATED = 0x00002000,
            // Output BFD should be deterministic.
            DETERMINISTIC_OUTPUT = 0x4000,
            // Output bfd should be compressed if possible.
            COMPRESS = 0x00008000,
            // Input BFD is compressed and should be decompressed.
            DECOMPRESS = 0x00010000,
            /// <summary>
            /// FLAGS_SAVED is 0x800 | 0x8000 | 0x10000 = 0x18800; the mask below ORs that with more
            /// bits for 0x1EC00, and listing COMPRESS and DECOMPRESS twice changes nothing.
            /// </summary>
            FLAGS_SAVED = (IN_MEMORY|COMPRESS|DECOMPRESS),
            // Flags bits which are for BFD use only.
            FLAGS_FOR_BFD_USE_MASK 
            = (TRADITIONAL_FORMAT | FLAGS_SAVED
               | LINKER_CREATED | COMPRESS | DECOMPRESS | DETERMINISTIC_OUTPUT)
        };

        public enum SectionFlags
        {
            /// <summary>
            /// Single-bit section flags, except the LINK_DUPLICATES group further down.
            /// </summary>
            NO_FLAGS = 0x000, ALLOC = 0x001, LOAD = 0x002, RELOC = 0x004,

            READONLY = 0x008, CODE = 0x010, DATA = 0x020, ROM = 0x040,

            CONSTRUCTOR = 0x080, HAS_CONTENTS = 0x100, NEVER_LOAD = 0x200,

            THREAD_LOCAL = 0x400, HAS_GOT_REF = 0x800, IS_COMMON = 0x1000,

            DEBUGGING = 0x2000, IN_MEMORY = 0x4000, EXCLUDE = 0x8000,

            SORT_ENTRIES = 0x10000, LINK_ONCE = 0x20000,

            /// <summary>
            /// LINK_DUPLICATES is a two-bit field (0xC0000), and the four values below are its
            /// settings; DISCARD is 0, so test with (flags &amp; LINK_DUPLICATES) == value rather
            /// than with a bit test.
            /// </summary>
            LINK_DUPLICATES               = (0x40000 | 0x80000),

            LINK_DUPLICATES_DISCARD       = (0x00000),
            LINK_DUPLICATES_ONE_ONLY      = (0x40000),
            LINK_DUPLICATES_SAME_SIZE     = (0x80000),
            LINK_DUPLICATES_SAME_CONTENTS = (0x40000 | 0x80000),

            LINKER_CREATED = 0x100000, KEEP = 0x200000, SMALL_DATA = 0x400000,
            MERGE = 0x800000, STRINGS = 0x1000000, GROUP = 0x2000000,
            COFF_SHARED_LIBRARY = 0x4000000, COFF_SHARED  = 0x8000000,

            TIC54X_BLOCK = 0x10000000, TIC54X_CLINK = 0x20000000,
            COFF_NOREAD  = 0x40000000
        } // enum SectionFlags

        public enum SymbolFlags {
            NO_FLAGS       = 0x0000,

            // symbol is local
            LOCAL      = 0x0001,
            // symbol is global
            GLOBAL     = 0x0002,
            /// <summary>
            /// EXPORT has the same value as GLOBAL, so enum formatting of 0x2 may show either name.
            /// </summary>
            EXPORT     = 0x0002,
            // symbol is for debugging only
            DEBUGGING  = 0x0004,
            // symbol is a function
            FUNCTION   = 0x0008,

            KEEP       = 0x0020,
            KEEP_G     = 0x0040,

            // symbol is a weak object
            WEAK = 0x0080,

            // a normal section symbol.
            SECTION_SYM = 0x0100,

            OLD_COMMON = 0x0200,

            NOT_AT_END = 0x0400,
            
            // constructor function
            CONSTRUCTOR = 0x0800,

            // warning
            WARNING = 0x1000,

            INDIRECT = 0x2000,

            FILE = 0x4000,

            // symbol is from a dynamic object
            DYNAMIC = 0x8000,

            OBJECT = 0x00010000,

            DEBUGGING_RELOC = 0x00020000,

            // thread-local symbol
            THREAD_LOCAL = 0x00040000,

            RELC = 0x00080000,
            SRELC = 0x00100000,

            SYNTHETIC = 0x00200000,

            // The symbol is a GNU indirect function.  This means that the symbol's
            // Section member actually points to an IFUNC resolver function that
            // should be run to get the symbol's value.
            GNU_INDIRECT_FUNCTION = 0x00400000,

            // The symbol is a unique global symbol
            GNU_UNIQUE = 0x00800000
        }

        /// <summary>
        /// Wraps an address as a 64-bit value with implicit conversions both ways, so a Vma can
        /// stand in for a uint or a ulong.
        /// </summary>
        public class Vma
        {
            ulong _val;

            public ulong Value
            {
                get { return _val; }
                set { _val = value; }
            }

            public static implicit operator Vma(uint v)
            {
                return new Vma((ulong)v);
            }
            public static implicit operator Vma(ulong v)
            {
                return new Vma(v);
            }
            public static implicit operator uint(Vma v)
            {
                // Drops the upper 32 bits, e.g. 0x100000004 becomes 4; a null Vma throws here
                // because Value is read from it.
                return (uint)v.Value;
            }
            public static implicit operator ulong(Vma v)
            {
                return v.Value;
            }
            public override string ToString()
            {
                // Prints eight hex digits while the value fits in 32 bits and 16 above that:
                // 0x80000400 prints as 0x80000400, and 0x100000000 as 0x0000000100000000.
                return String.Format((_val > 0xFFFFFFFFUL) ? "0x{0:X16}" : "0x{0:X8}", _val);
            }

            public Vma(ulong v)
            {
                _val = v;
            }
            /// <summary>
            /// Leaves the value at 0.
            /// </summary>
            public Vma()
            {
                
            }
        }

        /// <summary>
        /// Reuses Vma unchanged; the conversion operators still produce Vma, not Size.
        /// </summary>
        public class Size
            : Vma
        {
        }

        /// <summary>
        /// Field-only managed shape of a BFD symbol, holding the owning Bfd, name, value, flags and
        /// section; the fields are private and the class has no other members.
        /// </summary>
        class Symbol
        {
            Bfd the_bfd;    
            string name;
            SymbolValue value;
            SymbolFlags flags;
            Section section;
        }

        class SymbolValue
            : Vma
        {            
        }

        /// <summary>
        /// Field-only managed shape of a BFD section, chained to its neighbours through next and
        /// prev, with separate vma and lma addresses and three sizes.
        /// </summary>
        class Section
        {
            string name;
            int id;
            int index;
            Section next;
            Section prev;
            SectionFlags flags;
            Vma vma;
            Vma lma;
            Size size;
            Size rawsize;
            Size compressed_size;
        }
    } // class Bfd
} // namespace SYRIRIA

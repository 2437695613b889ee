using System;

namespace SYRIRIA.Elf
{
	/// <summary>
	/// A representation of an ELF symbol.
	/// </summary>
	public class Symbol
		:
		IComparable
	{
		/// <summary>
		/// The symbol address.
		/// </summary>
		private uint _address;
		/// <summary>
		/// The symbol name.
		/// </summary>
		private String _name;
		/// <summary>
		/// Special attribute bit flags.
		/// </summary>
		private uint _flags;
		/// <summary>
		/// Special attribute values for `Flags`.
		/// </summary>
		public static class FlagValues
		{
			/// <summary>
			/// Symbol is globally visible.
			/// </summary>
			public const uint IsGlobal = 1 << 0;
			/// <summary>
			/// Symbol definition shold not be overwritten with another relocated definition.
			/// </summary>
			public const uint NoOverride = 1 << 1;
			/// <summary>
			/// Is function. If not set, either no function, unknown, or depends on target (e.g. in ARM, function if it's a thumb symbol)
			/// </summary>
			public const uint IsFunction = 1 << 2;
			/// <summary>
			/// Symbol was auto-generated.
			/// </summary>
			public const uint IsAuto = 1 << 3;
			/// <summary>
			/// Symbol belongs to an external module.
			/// </summary>
			public const uint IsExternal = 1 << 4;
		}
		/// <summary>
		/// The section represented by the symbol.
		/// </summary>
		private Section _section;

		/// <summary>
		/// Compares `obj` relitive to the current instance.
		/// </summary>
		/// <param name="obj">An object to compare to.</param>
		/// <returns>The index of the current object relitive to obj.</returns>
		public int CompareTo(Object obj)
		{
			// Symbols are ordered by address only. Two symbols at the same address compare equal
			// whatever their names.
			int ret = 0;
			if (obj is Symbol)
			{
				ret = Address.CompareTo(((Symbol)obj).Address);
			}
			else
			{
				// Null and objects of any other type both end up here.
				throw new ArgumentException("Object is not of type `Symbol`.");
			}

			return ret;
		}

		/// <summary>
		/// Symbol Address
		/// </summary>
		public uint Address
		{
			get { return _address; }
			set { _address = value; }
		}
		/// <summary>
		/// Symbol Name
		/// </summary>
		public String Name
		{
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// Special attribute bit flags. Refer to `FlagValues`
		/// </summary>
		public uint Flags
		{
			get { return _flags; }
			set { _flags = value; }
		}
		/// <summary>
		/// The section represented by the symbol.
		/// </summary>
		public Section Section
		{
			get { return _section; }
			set { _section = value; }
		}

		/// <summary>
		/// Create a new symbol.
		/// </summary>
		/// <param name="address">Address of the symbol (entrypoint).</param>
		/// <param name="name">Name of the symbol.</param>
		/// <param name="flags">Bitfield of flags. Refer to `FlagValues` for meanings.</param>
		public Symbol(uint address, String name, uint flags)
		{
			Address = address;
			Name = name;
			Flags = flags;
		}
		/// <summary>
		/// Create a new symbol.
		/// </summary>
		/// <param name="address">Address of the symbol (entrypoint).</param>
		/// <param name="name">Name of the symbol.</param>
		public Symbol(uint address, String name)
		{
			// Flags stay 0 here, so the symbol is neither global nor a function.
			Address = address;
			Name = name;
		}
		/// <summary>
		/// Create a new symbol.
		/// </summary>
		/// <param name="address">Address of the symbol (entrypoint).</param>
		public Symbol(uint address)
		{
			Address = address;
			// This generates a name from the address. For example, 0x80001000 gives
			// "data_80001000".
			Name = String.Format("data_{0:X8}", address);
		}
	}
}

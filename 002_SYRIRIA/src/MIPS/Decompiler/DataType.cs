/*
 * Declares an internal type with no fields and no behaviour.
 */
namespace SYRIRIA.MIPS.Decompiler
{
	class DataType
	{
		public DataType() { }
	}
}

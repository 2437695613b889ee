/*
 * Gives several views of one logged register's bits: Double and Single reinterpret them bit for
 * bit through BitConverter, while the raw properties read or write them as integers.
 */
using SYRIRIA.MIPS.ISA;
using System;

namespace SYRIRIA.MIPS.Tracer
{

	public class RegFPR : RegLogged
	{		
		public double Double
		{
			get
			{
				byte[] bytes = BitConverter.GetBytes( (UInt64)base.Value );
				return BitConverter.ToDouble (bytes,0);
			}
			set
			{
				byte[] bytes = BitConverter.GetBytes(value);
				base.Value = BitConverter.ToUInt64(bytes,0);
			}
		}

		/// <summary>
		/// Single uses only the low 32 bits, and writing it or RawValue32 zero-fills the upper
		/// half.
		/// </summary>
		public double Single
		{
			get
			{
				byte[] bytes = BitConverter.GetBytes( (UInt32)base.Value );
				return BitConverter.ToSingle(bytes,0);
			}
			set
			{
				byte[] bytes = BitConverter.GetBytes((float)value);
				base.Value = BitConverter.ToUInt32(bytes,0);
			}
		}
		
		public ulong RawValue64
		{
			get{ return base.Value; }
			set{ base.Value = (UInt64)value; }
		}
		
		public uint RawValue32
		{
			get{ return (uint)base.Value; }
			set{ base.Value = value; }
		}
		
		/// <summary>
		/// Value hides the base property and means Single.
		/// </summary>
		public double Value
		{
			get{ return Single; }
			set{ Single = value; }
		}
		
		public RegFPR(string name,int num,RegisterState state) : base(name,num,state){}
		public RegFPR(string name,int num) : base(name,num,RegisterState.Undefined){}
	}

}

using System;

using SYRIRIA.MIPS.ISA;
using SYRIRIA.MIPS.ABI;


namespace SYRIRIA.MIPS.Tracer
{
	/// <summary>
	/// Invalid code exception.
	/// </summary>
	public class InvalidCodeException
		:
		ApplicationException
	{
		/// <summary>
		/// Base message.
		/// </summary>
		private string _message;
		/// <summary>
		/// Gets the string that is displayed when the exception is thrown.
		/// </summary>
		public override string Message
		{
			// This is overridden because the constructors pass no message to the base class. The
			// base Message would otherwise return generic text.
			get { return _message; }
		}

		/// <summary>
		/// Constructs an new `InvalidCodeException` instance.
		/// </summary>
		/// <param name="message">The message that is displayed after the exception is thrown.</param>
		public InvalidCodeException(string message)
		{
			_message = message;
		}

		/// <summary>
		/// Constructs an new `InvalidCodeException` instance.
		/// </summary>
		/// <param name="message">The message that is displayed after the exception is thrown.</param>
		/// <param name="PC">The location the tracer was at when the exception was thrown.</param>
		public InvalidCodeException(string message, uint PC)
		{
			// The program counter is prefixed as eight hex digits. For example, PC 0x80001000
			// gives "0x80001000: message".
			_message = string.Format("0x{0:X8}: {1}", PC, message);
		}
	}

	/// <summary>
	/// ABI related exception.
	/// </summary>
	public class ABIException
		:
		ApplicationException
	{
		/// <summary>
		/// Base message.
		/// </summary>
		private string _message;
		/// <summary>
		/// Gets the string that is displayed when the exception is thrown.
		/// </summary>
		public override string Message
		{
			// This is overridden for the same reason as InvalidCodeException: the base class never
			// receives the message.
			get { return _message; }
		}

		/// <summary>
		/// Constructs an new `ABIException` instance.
		/// </summary>
		/// <param name="message">The message that is displayed after the exception is thrown.</param>
		public ABIException(string message)
		{
			_message = message;
		}
	}
}

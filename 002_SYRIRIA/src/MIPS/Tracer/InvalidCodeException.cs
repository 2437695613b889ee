/*
 * Defines the tracer's exception for invalid instructions; it keeps its own message, optionally
 * prefixed with the program counter, and returns it from the overridden Message.
 */
namespace SYRIRIA.MIPS.Tracer
{
    using System;
    
    /// <summary>
    /// An exception thrown by the Tracer, when an invalid instruction is is detected during the trace, sometimes with a specified error message.
    /// </summary>
    public class InvalidCodeException : ApplicationException
    {
        string _message;
        public override string Message
        {
            get
            {
                return _message;
            }
        }
        public InvalidCodeException(string message)
        {
            _message = message;
        }
        public InvalidCodeException(string message, uint PC)
        {
            // For example, PC 0x80001000 with the message bad opcode gives 0x80001000: bad opcode.
            _message = String.Format("0x{0:X8}: {1}", PC, message);
        }
    } // class InvalidCodeException
} // namespace SYRIRIA.MIPS.Tracer

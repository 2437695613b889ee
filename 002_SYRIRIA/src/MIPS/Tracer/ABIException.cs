/*
 * Defines the tracer's exception for ABI violations, which keeps the message in its own field and
 * returns it from the overridden Message rather than passing it to the base class.
 */
using System;

namespace SYRIRIA.MIPS.Tracer
{
    /// <summary>
    /// An exception thrown by the Tracer when a violation towards the N64 ABI is detected.
    /// </summary>
    public class ABIException : ApplicationException
    {
        string _message;

        public override string Message
        {
            get
            {
                return _message;
            }
        }

        public ABIException(string message)
        {
            _message = message;
        }
    } // class ABIException
}

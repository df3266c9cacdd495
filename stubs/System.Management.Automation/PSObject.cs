// Stand-in for PowerShell (System.Management.Automation): the object wrapper a pipeline returns and
// the errors it throws.
using System;

namespace System.Management.Automation
{
    /// <summary>
    /// Wraps one object a pipeline wrote; ToString gives the object's text.
    /// </summary>
    public class PSObject
    {
        public PSObject(object obj)
        {
            BaseObject = obj;
        }

        public object BaseObject { get; private set; }

        public override string ToString()
        {
            return Convert.ToString(BaseObject);
        }
    }

    /// <summary>
    /// A non-terminating error a cmdlet wrote; ToString gives the exception's message.
    /// </summary>
    public class ErrorRecord
    {
        public ErrorRecord(Exception exception, string errorId, ErrorCategory errorCategory, object targetObject)
        {
            Exception = exception;
            TargetObject = targetObject;
        }

        public Exception Exception { get; private set; }
        public object TargetObject { get; private set; }

        public override string ToString()
        {
            return Exception.Message;
        }
    }

    public enum ErrorCategory
    {
        NotSpecified,
        InvalidData
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string message) : base(message)
        {
        }
    }

    public class ParameterBindingException : RuntimeException
    {
        public ParameterBindingException(string message) : base(message)
        {
        }
    }
}

// Stand-in for the ASCOM Platform's exceptions: the forms in which the driver throws them.
using System;

namespace ASCOM
{
    /// <summary>
    /// These derive straight from Exception, unlike the platform's, which share DriverException as
    /// base; a catch of DriverException misses them here.
    /// </summary>
    public class ActionNotImplementedException : Exception
    {
        public ActionNotImplementedException(string message) : base(message) { }
    }

    public class MethodNotImplementedException : Exception
    {
        public MethodNotImplementedException() : base("Method not implemented") { }
        public MethodNotImplementedException(string method) : base(method + " is not implemented") { }
    }

    public class PropertyNotImplementedException : Exception
    {
        public PropertyNotImplementedException(string property, bool accessorSet)
            : base(property + (accessorSet ? " set" : " get") + " is not implemented") { }
    }

    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }
    }

    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message) : base(message) { }
        public InvalidValueException(string propertyOrMethod, string value, string range)
            : base(propertyOrMethod + " - '" + value + "' is an invalid value, the valid range is " + range) { }
    }
}

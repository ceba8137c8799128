/*
 * Declares the add-in's base application exception, HHCException, and three subclasses for
 * exceeded limits and invalid or missing config values. Each only passes its message on, so they
 * differ by type alone.
 */
namespace IXREFEN.ALRAVIA.Shared.Exceptions
{
    using System;

    /// <summary>
    /// Summary description for HHCException
    /// </summary>
    public class HHCException : ApplicationException
    {
        public HHCException(string msg) : base(msg) { }
    }

    public class HHCExceptionMaxLimitExceeded : HHCException
    {
        public HHCExceptionMaxLimitExceeded(string msg) : base(msg) { }        
    }

    public class ConfigDataValueNotFoundException : HHCException
    {
        public ConfigDataValueNotFoundException(string msg) : base(msg) { }
    }

    public class ConfigDataValueInvalidException : HHCException
    {
        public ConfigDataValueInvalidException(string msg) : base(msg) { }
    }
}

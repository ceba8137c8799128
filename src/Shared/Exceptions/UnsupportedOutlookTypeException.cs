/*
 * HHCException subtype whose only constructor passes a message to the base, giving callers a
 * distinct type to catch.
 */
namespace IXREFEN.ALRAVIA.Shared.Exceptions
{
	/// <summary>
	/// Summary description for UnsupportedOutlookTypeException.
	/// </summary>
	public class UnsupportedOutlookTypeException : HHCException
	{
		public UnsupportedOutlookTypeException (string msg) : base (msg) {}
	}
}

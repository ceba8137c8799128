/*
 * Base of the events an EventChannel hands to its subscribers: a name and an untyped payload.
 */
namespace IXREFEN.ALRAVIA.Shared.Publisher
{
	/// <summary>
	/// An event published through an EventChannel.
	/// </summary>
	public abstract class PublisherEvent
	{
		public abstract string Name { get; set; }
		public abstract object Data { get; set; }
	}
}

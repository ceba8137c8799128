namespace IXREFEN.ALRAVIA.Shared.Publisher
{
    /// <summary>
    /// Forms or other objects that wish to be involved in publist/subscribe events must implement the 
    /// ISubscriber interface.  They may subscribe to one or more EventChannels.  
    /// </summary>
    public interface ISubscriber
    {
        /// <summary>
        /// Initializer that takes an event channel as a parameter.
        /// </summary>
        /// <param name="channel">The channel to subscribe to.</param>
        void InitializeSubscriber(EventChannel channel);

        /// <summary>
        /// Called when an event is raised on an event channel.
        /// </summary>
        /// <param name="newEvent">The event info</param>
        void EventRaise(PublisherEvent newEvent);

        /// <summary>
        /// Gets the channel the subscriber is monitoring.
        /// </summary>
        EventChannel EventChannel { get; }

        /// <summary>
        /// Gets the token to identify the user of the Publisher.
        /// </summary>
        string Token { get; }
    }
}

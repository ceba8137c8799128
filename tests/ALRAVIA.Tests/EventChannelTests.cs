using System.Collections.Generic;
using IXREFEN.ALRAVIA.Shared.Publisher;
using Xunit;

namespace IXREFEN.ALRAVIA.Tests
{
    public class EventChannelTests
    {
        private class Subscriber : ISubscriber
        {
            public EventChannel Channel;
            public List<PublisherEvent> Received = new List<PublisherEvent>();
            public void InitializeSubscriber(EventChannel channel) { Channel = channel; }
            public void EventRaise(PublisherEvent newEvent) { Received.Add(newEvent); }
            public EventChannel EventChannel { get { return Channel; } }
            public string Token { get { return "t"; } }
        }

        [Fact]
        public void HandsEachEventToEverySubscriberUntilDetachedOrDisposed()
        {
            EventChannel channel = new EventChannel();
            Subscriber first = new Subscriber(), second = new Subscriber();
            channel.AttachSubscriber(first);
            channel.AttachSubscriber(second);
            Assert.Same(channel, first.EventChannel);

            LoginEvent login = new LoginEvent();
            login.Name = "login";
            channel.PublishEvent(login);
            Assert.Same(login, Assert.Single(first.Received));
            Assert.Same(login, Assert.Single(second.Received));

            channel.DetachSubscriber(first);
            channel.PublishEvent(new LoginEvent());
            Assert.Single(first.Received);
            Assert.Equal(2, second.Received.Count);

            channel.Dispose();
            channel.PublishEvent(new LoginEvent());
            Assert.Equal(2, second.Received.Count);
        }
    }
}

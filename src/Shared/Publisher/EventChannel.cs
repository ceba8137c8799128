/*
 * Keeps a list of subscribers and passes each published event to every one of them. A subscriber
 * is added to the list before its InitializeSubscriber is called with this channel, so it is
 * already registered while it sets itself up. The list allows duplicates, so a subscriber attached
 * twice receives every event twice, and one DetachSubscriber call removes only its first entry.
 * After Dispose the list is null, so DetachSubscriber and PublishEvent do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace IXREFEN.ALRAVIA.Shared.Publisher
{
    /// <summary>
    /// An EventChannel is what connects the EventPublisher to the EventSubscribers
    /// </summary>
    public class EventChannel : IDisposable
    {
        private ArrayList m_subscribersList = new ArrayList();

        /// <summary>
        /// Constructor
        /// </summary>
        public EventChannel(){ }

        /// <summary>
        /// Attach a subscriber to the event channel/publisher
        /// </summary>
        /// <param name="subscriber"></param>
        public void AttachSubscriber( ISubscriber subscriber )
        {
            // add it to the list of subscribers
            m_subscribersList.Add( subscriber );

            // maybe it will want to initialize itself?
            subscriber.InitializeSubscriber( this );
        }

        /// <summary>
        /// Detach a subscriber from this publisher
        /// </summary>
        /// <param name="subscriber"></param>
        public void  DetachSubscriber( ISubscriber subscriber )
        {
            if( m_subscribersList != null )
            {
                m_subscribersList.Remove( subscriber );
            }
        }

        /// <summary>
        /// Triggered by the EventPublisher to send the event
        /// message to all subscribers
        /// </summary>
        /// <param name="newEvent"></param>
        public void PublishEvent( PublisherEvent newEvent )
        {
            if ( m_subscribersList == null )
                return;


            // Walking from the end means the last subscriber attached is called first. A
            // subscriber that detaches itself inside EventRaise only shifts entries that were
            // already called, so none still waiting is skipped.
            for( int i = m_subscribersList.Count - 1; i >= 0; i-- )
            {

                ISubscriber subscriber = (ISubscriber)m_subscribersList[ i ];

                if( subscriber != null )
                {
                    subscriber.EventRaise( newEvent );
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Dropping the list is what turns later DetachSubscriber and PublishEvent calls
                // into no-ops.
                m_subscribersList = null;
            }
        }
        #endregion
    }
}

/*
 * Declares DataEventChannel, an EventChannel subclass that adds only a parameterless constructor.
 */
namespace IXREFEN.ALRAVIA.Shared.Publisher
{
    public class DataEventChannel : EventChannel
    {
        /// <summary>
        /// Constructor 
        /// </summary>

        public DataEventChannel()
        {
        }
    }
}

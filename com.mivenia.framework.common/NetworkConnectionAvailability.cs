using System.Net.NetworkInformation;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Whether the machine has a network connection, and a notice when that changes.
    /// </summary>
    public class NetworkConnectionAvailability
    {
        public delegate void OnlineStateChanged(bool isOnline);

        public event OnlineStateChanged OnlineStateChangedEvent;

        public NetworkConnectionAvailability()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
            {
                var handler = OnlineStateChangedEvent;
                if (handler != null) handler(e.IsAvailable);
            };
        }

        public bool IsOnline
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}

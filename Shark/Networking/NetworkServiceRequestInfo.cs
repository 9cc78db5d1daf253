/*
 * Service request that also carries the sender's IP endpoint, set once in the constructor and
 * read-only afterwards, so network handlers can see where a call came from.
 */
using System.Net;
using Shark.Components;

namespace Shark.Networking
{
    public class NetworkServiceRequestInfo<T> : ServiceRequestInfo<T>
    {
        private IPEndPoint sender;

        public IPEndPoint Sender
        {
            get { return sender; }
        }

        public NetworkServiceRequestInfo(IPEndPoint sender, T data)
            : base(data)
        {
            this.sender = sender;
        }
    }
}

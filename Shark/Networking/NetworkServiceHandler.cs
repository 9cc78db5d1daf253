/*
 * Base for handlers exposed over the network; implementing INetworkCompatible is what lets them
 * appear in the shared service list. The sealed Process accepts only NetworkServiceRequestInfo and
 * forwards to the abstract overload.
 */
using Shark;
using Shark.Components;

namespace Shark.Networking
{
    public abstract class NetworkServiceHandler<TData, TReturn> : ServiceHandler<TData, TReturn>, INetworkCompatible
    {
        protected sealed override TReturn Process(ServiceRequestInfo<TData> info)
        {
            // Any other request type throws InvalidServiceDataException instead of running without
            // a sender.
            if (!(info is NetworkServiceRequestInfo<TData>))
            {
                throw new InvalidServiceDataException(ServiceDataTypes.Argument, "Service request arguments of type [" + info.GetType().AssemblyQualifiedName + "] is not derivered from [" + typeof(ServiceRequestInfo<TData>).AssemblyQualifiedName + "]");
            }

            return Process(info as NetworkServiceRequestInfo<TData>);
        }

        protected abstract TReturn Process(NetworkServiceRequestInfo<TData> info);
    }
}

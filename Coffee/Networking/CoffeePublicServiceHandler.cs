/*
 * Adapts a network service to the request and response envelopes. The sealed Process unwraps the
 * request, lets a subclass handle the payload, and wraps the result with a status code.
 */
using Coffee.Data;
using CommunicationResults = Coffee.Data.CommunicationResults;
using Shark.Components;
using Shark.Networking;
using System.Net;

namespace Coffee.Networking
{
    public abstract class CoffeePublicServiceHandler<TData, TReturn> : NetworkServiceHandler<RequestData<TData>, ResponseData<TReturn>>
    {
        /// <summary>
        /// A null request yields InvalidInput without calling the subclass. Otherwise the inner
        /// payload, which may itself be null, is passed on and the result is marked Okay.
        /// </summary>
        protected sealed override ResponseData<TReturn> Process(NetworkServiceRequestInfo<RequestData<TData>> info)
        {
            if (info.Data == null)
                return new ResponseData<TReturn>( CommunicationResults.InvalidInput );

            return new ResponseData<TReturn>( CommunicationResults.Okay, Process( info.Sender, info.Data.Data ) );
        }

        protected abstract TReturn Process( IPEndPoint sender, TData data );
    }
}

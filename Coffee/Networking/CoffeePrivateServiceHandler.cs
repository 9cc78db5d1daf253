/*
 * Base for network service handlers that check credentials and permissions before doing any work.
 * The sealed Process runs a fixed sequence: a request without data gets InvalidRequest, a
 * credential the subclass cannot resolve from the request's id and type gets InvalidCredential, a
 * failed permission check gets InsufficientPermission, and only then is the subclass's Process
 * called, with its result wrapped as DataObtained. Subclasses supply the three hooks but cannot
 * change that order.
 */
using System.Net;
using Shark.Networking;
using Coffee.Data;
using CommunicationResults = Coffee.Data.CommunicationResults;

namespace Coffee.Networking
{
    public abstract class CoffeePrivateServiceHandler<TData, TReturn, TCredential> : NetworkServiceHandler<RequestData<TData>, ResponseData<TReturn>> where TCredential : ICredential
    {
        protected abstract TCredential CredentialResolve(IPEndPoint sender, string credentialID, CredentialTypes credentialType);
        protected abstract TReturn Process(IPEndPoint sender, TCredential credential, TData data, NetworkServiceRequestInfo<RequestData<TData>> info);
        protected abstract bool PermissionResolve(IPEndPoint sender, TCredential credential, TData data);
        protected sealed override ResponseData<TReturn> Process(NetworkServiceRequestInfo<RequestData<TData>> info)
        {
            if (info.Data == null)
                return new ResponseData<TReturn>(CommunicationResults.InvalidRequest);
            TCredential credential = CredentialResolve(info.Sender, info.Data.CredentialID, info.Data.CredentialType);
            if (credential == null)
                return new ResponseData<TReturn>(CommunicationResults.InvalidCredential);
            if (!PermissionResolve(info.Sender, credential, info.Data.Data))
                return new ResponseData<TReturn>(CommunicationResults.InsufficientPermission);
            return new ResponseData<TReturn>(CommunicationResults.DataObtained, Process(info.Sender, credential, info.Data.Data, info));
        }
    }
}

/*
 * Callback signatures for service results, with or without an error.
 */
using Shark.Components;

namespace Shark
{
    public delegate void OnResponseHandler<T>(T response, ServiceException error);
    public delegate void OnSimpleResponseHandler<T>(T response);
}

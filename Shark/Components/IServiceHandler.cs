using System;

/// <summary>
/// Namespace for internal components of the Shark "Framework"
/// </summary>
namespace Shark.Components
{
    /// <summary>
    /// Service Handler Interface
    /// </summary>
    /// <remarks>
    /// This interface can be implemented, but use them at own risk.
    /// In the next versions, this interface might change drastically or even remove.
    /// </remarks>
    internal interface IServiceHandler
    {
        /// <summary>
        /// Handle a service request
        /// </summary>
        /// <param name="info">Service request information</param>
        object Process(ServiceRequestInfo info);
        /// <summary>
        /// Type of the request data the handler accepts, shown through Service.DataType.
        /// </summary>
        System.Type DataType { get; }
        /// <summary>
        /// Type of the result the handler returns, used in the cast error message of
        /// Service.Process&lt;TReturn&gt;.
        /// </summary>
        System.Type ReturnType { get; }
    }
}

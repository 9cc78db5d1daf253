/*
 * Answers a fee listing request with the keys of the fee data cache and ignores the request
 * content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class FeeAllHandler : ServiceHandler<Fee, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Fee> info)
        {
            return Cache<ulong, FeeData>.Keys;
        }
    }
}

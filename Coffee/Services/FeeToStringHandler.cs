/*
 * Gives a fee's Name as its text, or an empty string when the request carries no fee data.
 */
using Shark.Components;
using Coffee.Data;

namespace Coffee.Services
{
    public class FeeToStringHandler : ServiceHandler<FeeData, string>
    {
        protected override string Process(ServiceRequestInfo<FeeData> info)
        {
            if (info.Data == null)
                return string.Empty;

            return info.Data.Name;
        }
    }
}

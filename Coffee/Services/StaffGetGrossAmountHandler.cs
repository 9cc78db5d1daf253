/*
 * Asks the host for a staff member's gross amount between two times. The request data holds the
 * staff, the start time and the end time, and a failed request yields zero in the default
 * currency.
 */
using System;
using Coffee.Business;
using Shark.Components;
using Coffee.Data;
using Coffee.Common;
namespace Coffee.Services
{
    public class StaffGetGrossAmountHandler : ServiceHandler<object[], Price>
    {
        protected override Price Process(ServiceRequestInfo<object[]> info)
        {
            return Networking.Client.Request<StaffGrossAmountRequestData, Price>("Host.GetStaffGrossAmount", new StaffGrossAmountRequestData((info.Data[0] as Staff).ID, (DateTime)info.Data[1], (DateTime)info.Data[2]), Price.Create(0, Configuration.DefaultCurrency));
        }
    }
}

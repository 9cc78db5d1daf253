/*
 * Works out on the host a staff member's gross amount for a time range. It asks the server first
 * and calculates locally if no answer comes back.
 */
using Coffee.Business;
using Coffee.Data;
using Coffee.Networking;
namespace Coffee.Services
{
    public class HostGetStaffGrossAmountHandler : CoffeePrivateLanServiceHandler<StaffGrossAmountRequestData, Price>
    {
        protected override Price Process(Staff staff, int clientID, StaffGrossAmountRequestData data)
        {
            // In hide-income mode, staff without the ViewIncome permission get zero in the default
            // currency.
            if (Configuration.Data.HideIncomeMode && !staff.IsAny(StaffPermissions.ViewIncome)) return Price.Create(0, Configuration.DefaultCurrency);
            var tempPrice = Networking.Server.Request<StaffGrossAmountRequestData, Price>("Coffee.GetStaffGrossAmount", data, Price.Create(-1));
            // A result of -1, the request's default, means the server gave no answer.
            if (tempPrice == -1) tempPrice = Coffee.Common.HostHelper.GetGrossAmount(staff, data.FromTime, data.ToTime);
            return tempPrice;
        }
    }
}

/*
 * Asks the host for a staff member's gross amount over the current business day, which runs for 24
 * hours from the configured opening time in shop-local time.
 */
using System;
using Coffee.Business;
using Shark.Components;
using Coffee.Data;
using Coffee.Common;
namespace Coffee.Services
{
    public class StaffGetTodayGrossAmountHandler : ServiceHandler<Staff, Price>
    {
        protected override Price Process(ServiceRequestInfo<Staff> info)
        {
            DateTime now, timePoint;
            now = Time.UtcNow.AddHours(Configuration.Data.TimeZoneOffset);
            // This truncates the local time to midnight of the same day.
            timePoint = now.AddHours(-now.Hour).AddMinutes(-now.Minute).AddSeconds(-now.Second).AddMilliseconds(-now.Millisecond);
            // Before opening time, the business day began yesterday. With OpenTime at 06:00, local
            // 03:00 on the 5th gives a range from 06:00 on the 4th to 06:00 on the 5th.
            if (now < timePoint.AddHours(Configuration.Data.OpenTime.Hour).AddMinutes(Configuration.Data.OpenTime.Minute)) timePoint = timePoint.AddDays(-1);
            now = timePoint.AddHours(Configuration.Data.OpenTime.Hour).AddMinutes(Configuration.Data.OpenTime.Minute);
            return Networking.Client.Request<StaffGrossAmountRequestData, Price>("Host.GetStaffGrossAmount", new StaffGrossAmountRequestData(info.Data.ID, now, now.AddDays(1)), Price.Create(0, Configuration.DefaultCurrency));
        }
    }
}

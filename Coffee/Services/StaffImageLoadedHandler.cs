/*
 * Tells whether a staff member's image exists as "staff-{ID}.png" in the images folder under the
 * data directory. Only existence is checked, and missing staff data gives false.
 */
using Coffee.Business;
using Shark.Common;
using Shark.Components;

namespace Coffee.Services
{
    public class StaffImageLoadedHandler : ServiceHandler<Staff, bool>
    {
        protected override bool Process(ServiceRequestInfo<Staff> info)
        {
            if (info.Data == null)
                return false;

            var path = System.IO.Path.Combine(GlobalSettings.DataDirectory, "images");
            string file = System.IO.Path.Combine(path, string.Format("staff-{0}.png", info.Data.ID));

            return System.IO.File.Exists(file);
        }
    }
}

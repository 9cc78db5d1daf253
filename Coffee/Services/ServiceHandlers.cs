using System;
using System.IO;

using Shark.Common;
using Shark.Components;
using Shark.Networking;

using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Synchronization;
using Coffee.Networking;

namespace Coffee.Services
{
    /// <summary>
    /// Makes staff logged out.
    /// </summary>
    public class StaffLogoutHandler : ServiceHandler<Staff, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<Staff> info)
        {
            // Only the staff member who is currently logged in can log out.
            if (ClientHelper.CurrentStaff != info.Data)
            {
                return false;
            }

            // Registering a null staff under this token logs out on the host.
            LoginResultStates response = Communicator.Request(Client.HostAddress, "Staff.Register", new StaffRegisterData(Server.SlaveTokenID, null), LoginResultStates.NotRegisteredStaff);
            if (response == LoginResultStates.Successful)
            {
                // Local staff and table locks are cleared only after the host confirms the logout.
                ClientHelper.CurrentStaff = null;
                ClientHelper.ClearTableLocks();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets the current datetime of server (for coffee clients that have no clock or wrong time set).
    /// </summary>
    public class ShopNowHandler : ServiceHandler<string, DateTime>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override DateTime Process(ServiceRequestInfo<string> info)
        {
            // This returns local time, while the rest of the code compares UtcNow.
            return Time.Now;
        }
    }

    /// <summary>
    /// Checks for whether server is logged in or not.
    /// </summary>
    public class ServerLoggedInHandler : ServiceHandler<string, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<string> info)
        {
            return Server.LoggedIn;
        }
    }

    /// <summary>
    /// Logouts the host server.
    /// </summary>
    public class ServerLogoutHandler : ServiceHandler<string, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<string> info)
        {
            return Server.Logout(info.Data);
        }
    }

    /// <summary>
    /// Informs whether a menu item image is loaded or not.
    /// </summary>
    public class MenuItemImageLoadedHandler : ServiceHandler<MenuItem, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<MenuItem> info)
        {
            // A null menu item counts as having no image.
            if (info.Data == null)
            {
                return false;
            }

            string directory = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "images");
            // Example: menu item 12 maps to "menu-item-12.png" in the images folder under the data
            // directory.
            string file = Path.Combine(directory, "menu-item-" + info.Data.ID + ".png");

            return File.Exists(file);
        }
    }
}

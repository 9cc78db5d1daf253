/*
 * Serves a menu item's image to a LAN client by reading "menu-item-{id}.png" from the images
 * folder under the data directory. An ID with no file gives an empty array, not null.
 */
using System.Net;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Common;

namespace Coffee.Services
{
    public class HostGetMenuItemImageHandler : CoffePublicLanServiceHandler<ulong, byte[]>
    {
        protected override byte[] Process(IPEndPoint sender, ulong id)
        {
            var path = System.IO.Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "images");
            string file = System.IO.Path.Combine(path, string.Format("menu-item-{0}.png", id));

            // The read runs under the menu item data lock, so it does not overlap other code
            // holding that lock.
            if (System.IO.File.Exists(file))
                lock (DataHelper<MenuItemData>.Locker)
                    return System.IO.File.ReadAllBytes(file);

            return new byte[0];
        }
    }
}

/*
 * Makes sure a menu item's image exists as a local PNG in the images folder under the data
 * directory. It downloads the image only when the file is missing or older than the item's
 * LastUpdate. The image comes from the server when logged in and from the host otherwise, and
 * freshness is tracked through cached timestamps. Returns true when a current file is on disk.
 */
using Coffee.Business;
using Coffee.Common;
using Shark.Common;
using Shark.Networking;
using Shark.Components;
using System;
using System.IO;
using Coffee.Networking;
using Coffee.Data;

namespace Coffee.Services
{
    public class MenuItemLoadImagehHandler : ServiceHandler<MenuItemData, Boolean>
    {
        protected override Boolean Process(ServiceRequestInfo<MenuItemData> info)
        {
            if (info.Data == null)
            {
                return false;
            }

            String dataDir = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "images");
            String dataPath = Path.Combine(dataDir, "menu-item-" + info.Data.ID + ".png");

            // The cached download time defaults to BeginOfTime, so an item never fetched before is
            // always stale. For example, a cached time of 10:00 against a LastUpdate of 10:05
            // triggers a new download.
            if (!File.Exists(dataPath) || Cache<String, DateTime>.Get("menu-item-image-ctime-" + info.Data.ID, Coffee.Common.GlobalSettings.BeginOfTime) < info.Data.LastUpdate)
            {
                try
                {
                    if (!Directory.Exists(dataDir))
                    {
                        Directory.CreateDirectory(dataDir);
                    }

                    Byte[] bytes = null;

                    if (Server.LoggedIn)
                    {
                        bytes = Server.Request<UInt64, Byte[]>("Coffee.GetMenuItemImage", info.Data.ID, new byte[0]);
                    }
                    else
                    {
                        bytes = Communicator.Request<Byte[]>(Client.HostAddress, "Host.GetMenuItemImage", info.Data.ID, new byte[0]);
                        
                    }

                    // An empty or missing reply leaves the existing file and the cached times
                    // untouched.
                    if (bytes == null || bytes.Length == 0)
                    {
                        return false;
                    }
                    
                    // Written while holding the MenuItemData lock shared with the data layer.
                    lock (DataHelper<MenuItemData>.Locker)
                    {
                        File.WriteAllBytes(dataPath, bytes);
                    }

                    // Records the item's LastUpdate as its image time so the next call finds it
                    // current. It also stamps the time of the latest download of any item, then
                    // persists the cache.
                    Cache<String, DateTime>.Set("menu-item-image-ctime-" + info.Data.ID, info.Data.LastUpdate);
                    Cache<String, DateTime>.Set("menu-item-image-lastest-ctime", Time.UtcNow);
                    Cache<String, DateTime>.Save(false);

                    return true;
                }
                catch (IOException)
                { }
            }
            else
            {
                return true;
            }

            // Reached only when an IOException was thrown inside the download block.
            return false;
        }
    }
}

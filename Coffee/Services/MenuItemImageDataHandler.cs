/*
 * Returns the bytes of a menu item's PNG from images/menu-item-<ID>.png under the data directory,
 * read while holding the menu item data lock; a null item or a missing file gives null.
 */
using System.IO;
using Shark;
using Shark.Networking;
using Shark.Common;
using Shark.Components;
using Coffee.Business;
using Coffee.Data;
using Coffee.Networking;

namespace Coffee.Services
{
	public class MenuItemImageDataHandler : ServiceHandler<MenuItem, byte[]>
	{
		protected override byte[] Process(ServiceRequestInfo<MenuItem> info)
		{
			if(info.Data == null)
				return null;

			string imagesDir = Path.Combine(GlobalSettings.DataDirectory, "images");
			string imagePath = Path.Combine(imagesDir, "menu-item-" + info.Data.ID + ".png");
			byte[] data;
			if(File.Exists(imagePath))
			{
				lock(Common.DataHelper<MenuItemData>.Locker)
				{
					data = File.ReadAllBytes(imagePath);
				}
			}
			else
				return null;

			return data;
		}
	}
}

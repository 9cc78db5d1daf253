/*
 * Gives a menu item's text as SKU, a space and Name, passed through ToASCII, so "A1" and "Latte"
 * start as "A1 Latte"; missing data gives empty.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class MenuItemToStringHandler : ServiceHandler<MenuItemData, string>
    {
        protected override string Process(ServiceRequestInfo<MenuItemData> info)
        {
            if (info.Data == null)
                return string.Empty;

            return (info.Data.SKU + " " + info.Data.Name).ToASCII();
        }
    }
}

using Coffee.Business;
using Coffee.Data;
using Shark.Components;
using Shark.Networking;
using System;
using System.Net;

namespace Coffee.Networking
{
  /// <summary>
  /// تمام سرویس هایی که بوروکاسته از این کلاس باشند توسط سیستم سرویس‌ گیرنده و سرویس‌دهنده پردازش امنیت
  /// و شناسایی کاربر به صورت خودکار انجام می‌پذیرد
  /// در نتیجه درخواست فقط در صورت معتبربودن از سوی هدایت‌گر پردازش خواهد شد
  /// یک نکته در این خصوص وجود دارد، کاربران به صورت نام کاربری نبوده و به صورت ترکیب شماره کلاینت و شماره پورت شناخته می‌شوند
  /// برای مثال 123:47586
  /// </summary>
  public abstract class CoffeePrivateLanServiceHandler<TData, TReturn> : CoffeePrivateServiceHandler<TData, TReturn, Staff>, ICoffeeLanServiceHandler
  {
    protected abstract TReturn Process(Staff staff, int clientID, TData data);

    protected sealed override Staff CredentialResolve(IPEndPoint sender, string credentialID, CredentialTypes credentialType)
    {
      if (credentialType != CredentialTypes.Staff)
        return null;

      if (string.IsNullOrEmpty(credentialID))
        return null;

      // اطلاعات دریافتی از سوی سرویس گیرنده بصورت ترکیب شماره کلاینت و شماره پورت دریافت می‌گردد
      var nums = credentialID.Split(':');

      // مقادیر بدست آمده از طریق اطلاعات ارسالی
      if (nums.Length == 2)
      {
        int id = 0, port = 0;

        // بررسی صحت داده ریافتی
        if (int.TryParse(nums[0], out id) && int.TryParse(nums[1], out port))
        {
          // بروزکردن آدرس آی پی و شماره پورت کلاینت طبق ای.پی ارسالی و پورت دریافت شده
          var address = new IPEndPoint(sender.Address, port);

          // دریافت اطلاعات اعتبارسنجی
          var staff = Host.GetCredential(id);

          if (staff == null)
            return null;

          Host.UpdateClient(id, address);

          // به روز کردن ضربان قلب
          Host.RenewCredential(staff);

          return staff;
        }
      }

      return null;
    }

    protected sealed override bool PermissionResolve(IPEndPoint sender, Staff credential, TData data)
    {
      return true;
    }

    protected sealed override TReturn Process(IPEndPoint sender, Staff credential, TData data, NetworkServiceRequestInfo<RequestData<TData>> info)
    {
      return Process(credential, Host.GetClientID(credential), data);
    }
  }
}

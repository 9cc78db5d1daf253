using Coffee.Data;
using Coffee.Networking;
using Shark.Components;
using Shark.Networking;
using System.Net;

namespace Coffee.Services
{
  /// <summary>
  /// Decides, for a host join request, whether this node keeps serving or gives way to the sender.
  /// </summary>
  public class ClientJoinHandler : CoffePublicLanServiceHandler<HostJoinRequest, bool>
  {
    /// <summary>
    /// Returns false after retiring this host; returns true once the sender's address and port
    /// become the host address.
    /// </summary>
    protected override bool Process(IPEndPoint sender, HostJoinRequest data)
    {
      // در صورت فعال بودن سرور، بررسی می‌شود که کدام گره باید سرویس‌دهی را ادامه دهد
      // در صورتی که این گره باید کنار برود، از سرویس خارج خواهد شد

      if (Host.Started)
      {
        // سرور فعال لایق‌تر است اگر زمان راه‌اندازی آن قبل از زمان ارسالی باشد
        // یا زمان‌ها برابر بوده، درخواست از سوی خود این گره نباشد و بیش از یک آدرس محلی وجود داشته باشد
        var activeHostIsWorthy = Host.StartedTime < data.Time
          || (Host.StartedTime == data.Time && !Communicator.TestSelfRequest(new IPEndPoint(sender.Address, data.Port)) && Communicator.LocalAddresses.Length > 1);

        // زمانی که این گره در حالت پیرو باشد
        if (Server.InSlaveMode)
        {
          // در صورتی که گره درخواست دهنده اصلی باشد و یا سرور فعال لایق‌تر از گره درخواست دهنده باشد
          if (data.IsPrimary || activeHostIsWorthy)
          {
            // In slave mode, a primary requester or an earlier-started active host makes this node
            // retire.
            Host.Retire();
            return false;
          }
        }

        // در غیر اینصورت در صورتی که گره درخواست دهنده اصلی باشد
        if (!Server.InSlaveMode && data.IsPrimary)
        {
          // در صورت مرتبه تر بودن سرور نسبت به گره درخواست دهنده گره از خود خارج خواهد شد
          if (activeHostIsWorthy)
          {
            // Outside slave mode, only a primary requester can make this node retire.
            Host.Retire();
            return false;
          }
        }
      }

      // در غیر اینصورت گره درخواست دهنده به عنوان سرویس دهنده جدید قرار خواهد گرفت
      Client.HostAddress = new IPEndPoint(sender.Address, data.Port);

      // Reached when no host is running or neither retire condition held.
      return true;
    }
  }
}

using Coffee.Business;
using Shark.Components;
using Shark.Networking;
using System.Net;

namespace Coffee.Networking
{
  /// <summary>
  /// تمام سرویس هایی که  از این کلاس ریشه بگیرند، عمومی بوده و توسط هرکسی در شبکه می‌تواند مورد استفاده قرار گیرند
  /// </summary>
  public abstract class CoffePublicLanServiceHandler<TData, TReturn> : NetworkServiceHandler<TData, TReturn>, ICoffeeLanServiceHandler
  {
    protected abstract TReturn Process(IPEndPoint sender, TData data);

    protected sealed override TReturn Process(NetworkServiceRequestInfo<TData> info)
    {
      return Process(info.Sender, info.Data);
    }
  }
}

/*
 * Marks service data as request or response; the remaining names are aliases of those two.
 */
namespace Shark.Components
{
    public enum ServiceDataTypes : byte
    {
        Unknown = 0,
        RequestData = 1,
        ResponseData = 2,
        Input = RequestData,
        Request = RequestData,
        Argument = RequestData,
        Output = ResponseData,
    }
}

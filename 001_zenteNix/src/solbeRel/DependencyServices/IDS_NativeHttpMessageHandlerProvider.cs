/*
 * Supplies the platform's native HTTP handler, on which the app builds its HttpClient instances.
 */
using System.Net.Http;

namespace solbeRel.DependencyServices
{
    public interface IDS_NativeHttpMessageHandlerProvider
    {
        HttpMessageHandler GetHttpMessageHandler();
    }
}

// Stands in for Xamarin.Android.Net.AndroidMessageHandler, Android's native HTTP handler: plain .NET HTTP, with the
// requests under way known to the device (StandIn.DeviceHost.WaitIdle).
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
	public class AndroidMessageHandler : HttpClientHandler
	{
		static int _Requests;

		internal static int Requests => Volatile.Read(ref _Requests);

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			Interlocked.Increment(ref _Requests);
			try
			{
				return await base.SendAsync(request, cancellationToken);
			}
			finally
			{
				Interlocked.Decrement(ref _Requests);
			}
		}
	}
}

/*
 * Supplies Android's AndroidMessageHandler as the HTTP message handler, creating a new one on
 * every call.
 */
using System.Net.Http;
using solbeRel.DependencyServices;

namespace solbeRel.Droid.DependencyServices
{
	public class DS_NativeHttpMessageHandlerProvider : IDS_NativeHttpMessageHandlerProvider
	{
		public HttpMessageHandler GetHttpMessageHandler()
		{
			return new Xamarin.Android.Net.AndroidMessageHandler();
		}
	}
}

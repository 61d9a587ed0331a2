/*
 * Stand-in for the host's SDK: a WCF client base that opens a channel at an address over the
 * given binding, and closes it on dispose (aborting when closing fails).
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Altium.SDK
{
	public class BaseClientService<T> : IDisposable where T : class
	{
		private readonly ChannelFactory<T> factory;

		public BaseClientService(string url, Binding binding)
		{
			factory = new ChannelFactory<T>(binding, new EndpointAddress(url));
			Channel = factory.CreateChannel();
		}

		public T Channel { get; private set; }

		public static Binding CreateBasicHttpBinding(string url)
		{
			var https = url.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
			return new BasicHttpBinding(https ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
		}

		public void Dispose()
		{
			var channel = (ICommunicationObject)Channel;
			try
			{
				channel.Close();
				factory.Close();
			}
			catch (Exception)
			{
				channel.Abort();
				factory.Abort();
			}
		}
	}
}

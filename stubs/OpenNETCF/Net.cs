// Stand-in for OpenNETCF.Net.ConnectionManager (Smart Device Framework): the dial-up connection is not
// rebuilt; Connect returns at once. OpenNETCF.Net.NetworkInformation is only imported by the program.
namespace OpenNETCF.Net
{
	public enum ConnectionMode
	{
		Synchronous
	}

	public class ConnectionManager
	{
		public void Connect(bool exclusive, ConnectionMode mode)
		{
		}
	}
}

namespace OpenNETCF.Net.NetworkInformation
{
	internal static class NamespaceMarker { }
}

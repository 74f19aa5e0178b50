// Stand-in for UnityEngine.NetworkReachability: whether the device can reach the network.
namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}
}

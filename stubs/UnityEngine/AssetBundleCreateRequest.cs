// Stand-in for UnityEngine.AssetBundleCreateRequest: the file is read at once, so the request is done when made.
namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		private AssetBundle bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			this.bundle = bundle;
			Complete();
		}

		public AssetBundle assetBundle
		{
			get { return bundle; }
		}
	}
}

using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Implode
{
	/// <summary>
	/// A ContentManager that can also load assets outside its cache.
	/// </summary>
	public class FlexibleContentManager : ContentManager
	{
		public FlexibleContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
		{

		}

		// This allocates a new resource.
		// If the resource already existed, a new object is returned as opposed to a cached object (referenced like the base un-named ContentManager).
		// This new instance must be both stored and disposed to ensure no memory leaks.
		// Returned objects maintain a reference to this ContentManager instance, ensuring safe disposal of ContentManager.
		public T LoadExclusive<T>(string assetName)
		{
			// Taken from ContentManager as a means to access 'ReadAsset' without overriding it.
			return this.ReadAsset<T>(assetName, null);
		}
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in, the saved data and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class Host
	{
		/// <summary>
		/// A new scene on fresh saved data that grants the given utility, if any.
		/// </summary>
		public static Scene NewScene(string utility = null)
		{
			PlayerPrefs.DeleteAll();
			if (utility != null)
				PlayerPrefs.SetInt("Utility_" + utility, 1);
			return Scene.Build();
		}

		public static int Posts(string name, Component on) => AkSoundEngine.Posted.Count(e => e.Name == name && e.Object == on.gameObject);
	}
}

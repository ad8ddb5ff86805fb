/*
 * Starts loading the scene named NewSceneName asynchronously as soon as the component starts.
 */
using UnityEngine;

namespace Utility
{
	public class ChangeSceneOnLoad : MonoBehaviour {
		public string NewSceneName;

		// Use this for initialization
		void Start () {
			Application.LoadLevelAsync(NewSceneName);
		}
	}
}

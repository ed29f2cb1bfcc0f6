// Stand-in for the Parse SDK's ParseInitializeBehaviour: the scene component that holds the app's keys and starts Parse (nothing to start here).
using UnityEngine;

namespace Parse
{
	public class ParseInitializeBehaviour : MonoBehaviour
	{
		public virtual void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}

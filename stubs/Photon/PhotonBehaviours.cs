// Stand-in for Photon PUN's Photon.MonoBehaviour (the base class that gives a component its photonView).
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		/// <summary>The PhotonView on this component's GameObject (null when there is none).</summary>
		public PhotonView photonView
		{
			get { return PhotonView.Get(this); }
		}
	}
}

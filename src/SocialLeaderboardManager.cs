/*
 * A Unity component with no behavior, holding only a public, inspector-editable GameObject array.
 */
using UnityEngine;
using UnityEngine.UI;

using HutongGames.PlayMaker;

public class SocialLeaderboardManager : MonoBehaviour {

	public GameObject[] temples;
}

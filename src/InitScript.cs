/*
 * Exposes a serialized shader field on a component whose Awake is empty.
 */
using UnityEngine;

public class InitScript : MonoBehaviour
{
	public Shader shader;

	void Awake()
	{
	}
}

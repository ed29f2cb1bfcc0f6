/*
 * Shifts the local position, when OnPostSpawn runs, by a random x and y within plus or minus size.
 */
using UnityEngine;




public class AddRandomPos : MonoBehaviourCache

{

	public Vector2 size;



	private void OnPostSpawn()

	{

		transform.localPosition += new Vector3(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y), 0);

	}

}

/*
 * Every `delay` frames, casts a 2D ray from this object along `direction` times `scale` and stores
 * the hit as a CastDetail, which other code reads by layer, distance or contact. A miss, a trigger
 * hit, or a hit on a collider that contains the ray origin clears the stored result. The mask
 * always includes Default as well as the named layers.
 */
using UnityEngine;

public class CounterCollision : MonoBehaviourCache
{
	public string[] layers;
	public int delay = 2;
	public Vector2 direction;
	public float scale = 1;

	int _layer;
	CastDetail _collision;
	int _nDelay;
	Vector2 _directionNormalize;
	float _directionMagnitude;

	void Awake()
	{
		foreach (string layer in layers)
		{
			// NameToLayer gives -1 for an unknown name, and & 31 turns that into bit 31 instead of
			// a negative shift.
			_layer |= 1 << (LayerMask.NameToLayer(layer) & 31);
		}
		_layer |= 1 << (LayerMask.NameToLayer("Default") & 31);

		if (this.transform.parent != null)
		{
			// Seeding the counter from the parent's instance ID staggers which frames different
			// objects cast on, while objects under the same parent cast on the same frames.
			_nDelay = this.transform.parent.GetInstanceID();
		}

		_directionNormalize = direction.normalized;
		_directionMagnitude = direction.magnitude;
	}

	public void LateUpdate()
	{
		if (++_nDelay % delay == 0)
		{
			RaycastHit2D hit = _Cast();

			if (hit.collider != null)
			{
				if (!hit.collider.isTrigger && !hit.collider.OverlapPoint(transform.position))
				{
					_collision = new CastDetail(hit.collider, hit.distance);
				}
				else
				{
					_collision = null;
				}
			}
			else
			{
				_collision = null;
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position, transform.position + direction.To3() * scale);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + direction.To3().normalized * distanceMin);
	}

	RaycastHit2D _Cast()
	{
		// The cast length is the raw direction length times scale.
		return Physics2D.Raycast(transform.position, _directionNormalize, _directionMagnitude * scale, _layer);
	}

	#region Public

	public bool IsContainsByLayer(string layerName)
	{
		return GetByLayer(layerName) != null;
	}

	public CastDetail GetByLayer(string layerName)
	{
		return GetByLayer(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// Returns null both when there is no contact and when the hit is on another layer.
	/// </summary>
	public CastDetail GetByLayer(int layer)
	{
		if (_collision != null && _collision.collider.gameObject.layer == layer)
		{
			return _collision;
		}

		return null;
	}

	public CastDetail GetCollisionDetail()
	{
		return _collision;
	}

	public void Reset()
	{
		_collision = null;
	}

	#endregion

	#region Properties

	public float distanceMin
	{
		get
		{
			// Without contact this gives the unscaled direction length.
			return _collision != null ? _collision.distance : _directionMagnitude;
		}
	}

	public bool isContact
	{
		get { return _collision != null; }
	}

	public Vector3 positionEnd
	{
		get { return transform.position + direction.To3() * scale; }
	}

	#endregion

	/// <summary>
	/// A collider and the distance along the ray at which it was hit.
	/// </summary>
	public class CastDetail
	{
		public Collider2D collider;
		public float distance;

		public CastDetail(Collider2D collider, float distance)
		{
			this.collider = collider;
			this.distance = distance;
		}
	}
}

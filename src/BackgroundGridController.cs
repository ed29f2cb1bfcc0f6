/*
 * Tiles a background layer at depth deep with pooled copies of elementOfGrid so that it covers the
 * camera's world rectangle. Start fills that rectangle and records _bounds, the area the tiles
 * cover. On each frame, Update shifts _bounds by this object's own movement and despawns at most
 * one far-off tile. It also pulls in the left, bottom and top edges of _bounds, and adds a column
 * or row of tiles on any side where the view comes near the covered edge. _Overflow listens for
 * OVERFLOW_PREVENT and moves every tile and _bounds by the event's delta.
 */
using System.Collections.Generic;
using TeltaLor;
using UnityEngine;

public class BackgroundGridController : MonoBehaviour
{
	public GenerationObject elementOfGrid;

	public float deep = 1000f;

	private GameObject _goElementOfGrid;
	/// <summary>
	/// New tiles are added at the front, so Last is the oldest tile, and Update checks only that
	/// one for removal.
	/// </summary>
	private LinkedList<GameObject> _elements = new LinkedList<GameObject>();
	private CameraFollow _cameraFollow;
	private Pool _pool;
	private const float CREATE_BORDER_PADDING = 50f;
	private const float REMOVE_BORDER_PADDING = 100f;

	/// <summary>
	/// This is the world area the tiles are treated as covering. Its edges grow or shrink one tile
	/// size at a time.
	/// </summary>
	private Bounds _bounds;

	/// <summary>
	/// Holds this transform's position from the last frame, so that _bounds can follow the object's
	/// own movement.
	/// </summary>
	private Vector3 _lastPosition = Vector3.zero;

	private void Awake()
	{
		_cameraFollow = Reference.cameraFollow;
		_goElementOfGrid = elementOfGrid.gameObject;
		_pool = Reference.poolObject;
	}

	private void Start()
	{
		var sizeElement = elementOfGrid.bounds.size;
		var rect = _cameraFollow.rectWorldOffset;
		// Raises the start by two thirds of a tile height; for example, a 300-high tile lifts it
		// by 200.
		rect.y += sizeElement.y / 1.5f;
		// Offsetting by the element's bounds min, with z zeroed, lines the grid up with that
		// corner of the tile rather than with its origin.
		var start = new Vector3(rect.x, rect.y, deep) -
		            elementOfGrid.bounds.min.ZeroZ();
		for (float x = 0; x < rect.width; x += sizeElement.x)
		{
			for (float y = 0; y < rect.height; y += sizeElement.y)
			{
				GameObject nObj = _pool.Spawn(_goElementOfGrid,
					start + new Vector3(x, y));
				nObj.transform.SetParent(transform);
				_elements.AddFirst(nObj);
			}
		}

		// Tile counts are rounded up. For example, a 1000-wide view with 300-wide tiles gives 4
		// columns, so _bounds is 1200 wide and centred at rect.x + 600.
		_bounds = new Bounds(new Vector3(
				rect.x + Mathf.Ceil(rect.width / sizeElement.x) * sizeElement.x / 2,
				rect.y + Mathf.Ceil(rect.height / sizeElement.y) * sizeElement.y / 2),
			new Vector3(Mathf.Ceil(rect.width / sizeElement.x) * sizeElement.x,
				Mathf.Ceil(rect.height / sizeElement.y) * sizeElement.y));

		_lastPosition = transform.position;

		Reference.mess.Listen(GameEvent.OVERFLOW_PREVENT, _Overflow);
	}

	/// <summary>
	/// _lastPosition is reset so that the next Update measures movement only from this point.
	/// </summary>
	private void _Overflow(MessageEvent e)
	{
		Vector3 delta = (Vector3) e["delta"];
		_bounds = new Bounds(_bounds.center + delta, _bounds.size);
		_lastPosition = transform.position;
		foreach (GameObject element in _elements)
		{
			element.transform.position += delta;
		}
	}

	private void Update()
	{
		// The tiles are children of this transform and move with it, so _bounds is shifted by the
		// same amount to stay over them.
		var delta = transform.position - _lastPosition;
		_lastPosition = transform.position;
		_bounds = new Bounds(_bounds.center + delta, _bounds.size);

		var rect = _cameraFollow.rectWorldOffset;
		var sizeElement = elementOfGrid.bounds.size;
		Bounds camBounds = new Bounds(
			new Vector3(rect.x + rect.width / 2, rect.y + rect.height / 2),
			new Vector3(rect.width, rect.height));
		if (_elements.Count > 0)
		{
			Bounds elementBounds =
				new Bounds(_elements.Last.Value.transform.position, sizeElement);
			// The oldest tile is despawned once it lies more than REMOVE_BORDER_PADDING beyond any
			// side of the camera box.
			if (camBounds.min.x > elementBounds.max.x + REMOVE_BORDER_PADDING ||
			    camBounds.max.x < elementBounds.min.x - REMOVE_BORDER_PADDING ||
			    camBounds.min.y > elementBounds.max.y + REMOVE_BORDER_PADDING ||
			    camBounds.max.y < elementBounds.min.y - REMOVE_BORDER_PADDING)
			{
				_pool.Despawn(_elements.Last.Value);
				_elements.RemoveLast();
			}
		}

		// These three checks move an edge of _bounds in by one tile once it is more than one tile
		// plus REMOVE_BORDER_PADDING outside the view.
		if (camBounds.min.x - REMOVE_BORDER_PADDING - sizeElement.x > _bounds.min.x)
		{
			_bounds.min = _bounds.min.SetX(_bounds.min.x + sizeElement.x);
		}

		if (camBounds.max.y + REMOVE_BORDER_PADDING + sizeElement.y < _bounds.max.y)
		{
			_bounds.max = _bounds.max.SetY(_bounds.max.y - sizeElement.y);
		}

		if (camBounds.min.y - REMOVE_BORDER_PADDING - sizeElement.y > _bounds.min.y)
		{
			_bounds.min = _bounds.min.SetY(_bounds.min.y + sizeElement.y);
		}

		// If the view comes within CREATE_BORDER_PADDING of the left edge, a full-height column is
		// spawned one tile to the left and the edge moves out by one tile. The right, bottom and
		// top blocks work the same way, adding at most one column or row per side each frame.
		if (camBounds.min.x - CREATE_BORDER_PADDING < _bounds.min.x)
		{
			var start = new Vector3(_bounds.min.x - sizeElement.x, _bounds.min.y,
				deep) - elementOfGrid.bounds.min.ZeroZ();
			for (float y = 0; y < _bounds.size.y; y += sizeElement.y)
			{
				GameObject nObj = _pool.Spawn(_goElementOfGrid,
					start + new Vector3(0, y));
				nObj.transform.SetParent(transform);
				nObj.transform.position = start + new Vector3(0, y);
				_elements.AddFirst(nObj);
			}

			_bounds.min = _bounds.min.SetX(_bounds.min.x - sizeElement.x);
		}

		if (camBounds.max.x + CREATE_BORDER_PADDING > _bounds.max.x)
		{
			var start = new Vector3(_bounds.max.x, _bounds.min.y, deep) -
			            elementOfGrid.bounds.min.ZeroZ();
			for (float y = 0; y < _bounds.size.y; y += sizeElement.y)
			{
				GameObject nObj = _pool.Spawn(_goElementOfGrid,
					start + new Vector3(0, y));
				nObj.transform.SetParent(transform);
				nObj.transform.position = start + new Vector3(0, y);
				_elements.AddFirst(nObj);
			}

			_bounds.max = _bounds.max.SetX(_bounds.max.x + sizeElement.x);
		}

		if (camBounds.min.y - CREATE_BORDER_PADDING < _bounds.min.y)
		{
			var start =
				new Vector3(_bounds.min.x, _bounds.min.y - sizeElement.y, deep) -
				elementOfGrid.bounds.min.ZeroZ();
			for (float x = 0; x < _bounds.size.x; x += sizeElement.x)
			{
				GameObject nObj = _pool.Spawn(_goElementOfGrid,
					start + new Vector3(x, 0));
				nObj.transform.SetParent(transform);
				nObj.transform.position = start + new Vector3(x, 0);
				_elements.AddFirst(nObj);
			}

			_bounds.min = _bounds.min.SetY(_bounds.min.y - sizeElement.y);
		}

		if (camBounds.max.y + CREATE_BORDER_PADDING > _bounds.max.y)
		{
			var start =
				new Vector3(_bounds.min.x, _bounds.max.y, deep) -
				elementOfGrid.bounds.min.ZeroZ();
			for (float x = 0; x < _bounds.size.x; x += sizeElement.x)
			{
				GameObject nObj = _pool.Spawn(_goElementOfGrid,
					start + new Vector3(x, 0));
				nObj.transform.SetParent(transform);
				nObj.transform.position = start + new Vector3(x, 0);
				_elements.AddFirst(nObj);
			}

			_bounds.max = _bounds.max.SetY(_bounds.max.y + sizeElement.y);
		}
	}

	/// <summary>
	/// Draws the covered area in the editor so it can be compared with the camera view.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(_bounds.center, _bounds.size);
	}
}

/*
 * Shows an attack hint above this object for the item the player holds. On first use it spawns an
 * AttackMarkerController from the pool and parents it at delta. Refresh chooses by item name: bomb
 * shows for any group, and fist only for RunMonster. Gun needs a 2D ray from gunDelta toward the
 * Persona from GetInstByFirstPosition to hit that Persona first. A zero amount or no Persona hides
 * the hint. OnSpawn, OnDespawn and OnDestroy keep every live marker in a static list.
 */
using UnityEngine;

using System.Collections.Generic;



public class AttackMarker : MonoBehaviour

{

	#region Static Instances Counter



	/// <summary>
	/// Holds each marker from OnSpawn until OnDespawn or OnDestroy; the Contains checks keep an
	/// object from being listed twice.
	/// </summary>
	private static List<AttackMarker> _instCounter = new List<AttackMarker>();



	public static List<AttackMarker> instCounter {

		get {

			return _instCounter;

		}

	}



	#endregion



	public string markerGroup;



	public GameObject marker;

	public Vector2 delta;

	public Vector2 gunDelta;



	private AttackMarkerController _inst;

	private Transform _transform;



	private bool _isActive = false;



	/// <summary>
	/// The flag is kept so that a marker created later by _Create starts in the same state.
	/// </summary>
	public void MarkerSetActive(bool isActive)

	{

		this._isActive = isActive;

		if(this._inst != null) {

			this._inst.gameObject.SetActive(this._isActive);

		}

	}



	public void Show(string name)

	{

		_Create();

		if(gameObject.activeInHierarchy) {

			_inst.Show(name);

		}

	}

	

	public void Hide(string name)

	{

		// When the controller's Hide(name) returns true, the whole instance is hidden and
		// released.
		if(this._inst != null && gameObject.activeInHierarchy && _inst.Hide(name)) {

			Hide();

		}

	}



	public void Hide()

	{

		if(this._inst != null && gameObject.activeInHierarchy) {

			_inst.Hide();

			// Dropping the reference makes the next Show spawn a fresh instance.
			_inst = null;

		}

	}



	public void Refresh(StorageProperty.ItemDetail item)

	{

		if(item.amount > 0 && Persona.instCounter.Count > 0) {

			switch(item.name) {

				case "bomb":

					Show(item.name);

					break;

				case "gun":

					if(this.markerGroup == "RunMonster" || this.markerGroup == "CeilingMonster") {

						RaycastHit2D castInfo;

						Transform p = Persona.GetInstByFirstPosition().transform;

						// If the ray hits nothing, the marker is left as it was.
						if(_Cast(out castInfo, gunDelta, (p.position - (_transform.position + (Vector3)gunDelta)).To2().normalized)) {

							if(p == castInfo.transform) {

								Show(item.name);

							} else {

								Hide(item.name);

							}

						}

					}

					break;

				case "fist":

					if(this.markerGroup == "RunMonster") {

					   Show(item.name);

					}

					break;

			}

		} else {

			Hide(item.name);

		}

	}



	/// <summary>
	/// With a single hit, that hit is returned even if it is this object or a trigger. With
	/// several, the nearest non-trigger hit on another transform wins by squared distance, and the
	/// first hit is kept if none qualifies.
	/// </summary>
	private bool _Cast(out RaycastHit2D castInfo, Vector2 delta, Vector2 direction)

	{

		Vector2 origin = _transform.position.To2() + delta;

		RaycastHit2D[] castsInfoArray = Physics2D.RaycastAll(origin, direction);



		if(castsInfoArray.Length > 0) {

			castInfo = castsInfoArray[0];

			if(castsInfoArray.Length > 1) {

				float length = float.PositiveInfinity;

				for(int i = 0; i < castsInfoArray.Length; i++) {

					if(castsInfoArray[i].transform != transform && !castsInfoArray[i].collider.isTrigger) {

						float val = (castsInfoArray[i].point - origin).sqrMagnitude;

						if(val < length) {

							length = val;

							castInfo = castsInfoArray[i];

						}

					}

				}

			}



			return true;

		}



		castInfo = new RaycastHit2D();



		return false;

	}



	private void _Create()

	{

		if(_inst == null) {

			this._inst = Reference.poolObject.Spawn(marker).GetComponent<AttackMarkerController>();



			_inst.transform.parent = _transform;

			_inst.transform.localPosition = delta.To3();

			_inst.gameObject.SetActive(_isActive);

		}

	}



	private void Awake()

	{

		_transform = transform;



		OnSpawn();

	}



	private void OnSpawn()

	{

		if(!_instCounter.Contains(this)) {

			_instCounter.Add(this);

			MarkerSetActive(true);

		}

	}



	private void OnDespawn()

	{

		if(_instCounter.Contains(this)) {

			_instCounter.Remove(this);

		}



		if(_inst != null) {

			_inst.Hide();

			_inst = null;

		}

	}



	private void OnDestroy()

	{

		if(_instCounter.Contains(this)) {

			_instCounter.Remove(this);

		}

	}

}

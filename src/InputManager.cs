/*
 * Turns FingerGestures callbacks into game input events. A tap on the clickable field raises a
 * one-vector event. A fast, long-enough swipe raises a two-vector event. A long press followed by
 * dragging streams three-vector events and ends with a void event. Start reads the swipe
 * thresholds and layer sizes from the Game/Input XML. Three pieces of state link the handlers. A
 * finger joins the tracked list on touch-down over the clickable layer. It moves to the processed
 * list when its swipe fires, so it swipes at most once. A long press takes it off the tracked list
 * and makes it the drag finger. Lifting it clears all three.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Xml.Linq;
using System.Globalization;

/// <summary>
/// Simple class for gestures recon & events (see EventManager):
/// - tap
/// - swipe
/// - press&drag = long press
/// </summary>
public class InputManager : MonoBehaviour
{
	// [PRESS&DRAG] variables
	int m_tetriary_finger_index = -1;

	// [SWIPE] variables
	List<int> m_tracked_swipe;
	/// <summary>
	/// Fingers whose swipe has already fired; they are ignored by swipe detection until they lift.
	/// </summary>
	List<int> m_processed_swipe;
	/// <summary>
	/// Maximum seconds from touch start within which a move can still count as a swipe.
	/// </summary>
	float m_swipe_timeout;
	float m_swipe_velocity;
	float m_swipe_distance;
	float m_swipe_angle;
	float m_swipe_clamp_near;
	float m_swipe_clamp_far;

	// [COLLAYERS] layout
	GameEntity m_layer_all;
	GameEntity m_layer_field;
	GameEntity m_bounds_left;
	GameEntity m_bounds_right;
	GameEntity m_bounds_far;
	
	Vector3 m_all_scale;
	float m_all_offset;
	
	Vector3 m_field_scale;
	float m_field_offset;
	
	Vector3 m_ground_scale;
	float m_ground_offset;

	// [DEBUG] variables
	bool m_display_debug = false;

	// [NGUI] compatibility
	Camera m_guiCamera;
	int m_guiLayer;

	void Load(XDocument xml)
	{
		XElement element = XMLHelper.GetElement("input/params/swipe/distance", xml);
		// Parsed with the invariant culture, so a decimal point reads the same under any device
		// locale.
		m_swipe_distance = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/params/swipe/timeout", xml);
		m_swipe_timeout = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/params/swipe/velocity", xml);
		m_swipe_velocity = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/params/swipe/maxangle", xml);
		m_swipe_angle = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/params/swipe/clamp/near", xml);
		m_swipe_clamp_near = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/params/swipe/clamp/far", xml);
		m_swipe_clamp_far = float.Parse(element.Value, CultureInfo.InvariantCulture);
		
		element = XMLHelper.GetElement("input/layers/input/x", xml);
		float x = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/layers/input/z", xml);
		float z = float.Parse(element.Value, CultureInfo.InvariantCulture);
		// Only x and z come from XML; y is fixed at 1.
		m_all_scale = new Vector3(x, 1f, z);
		element = XMLHelper.GetElement("input/layers/input/offset", xml);
		m_all_offset = float.Parse(element.Value, CultureInfo.InvariantCulture);

		element = XMLHelper.GetElement("input/layers/field/x", xml);
		x = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/layers/field/z", xml);
		z = float.Parse(element.Value, CultureInfo.InvariantCulture);
		m_field_scale = new Vector3(x, 1f, z);
		element = XMLHelper.GetElement("input/layers/field/offset", xml);
		m_field_offset = float.Parse(element.Value, CultureInfo.InvariantCulture);

		element = XMLHelper.GetElement("input/layers/ground/x", xml);
		x = float.Parse(element.Value, CultureInfo.InvariantCulture);
		element = XMLHelper.GetElement("input/layers/ground/z", xml);
		z = float.Parse(element.Value, CultureInfo.InvariantCulture);
		m_ground_scale = new Vector3(x, 1f, z);
		element = XMLHelper.GetElement("input/layers/ground/offset", xml);
		m_ground_offset = float.Parse(element.Value, CultureInfo.InvariantCulture);

		element = XMLHelper.GetElement("input/debug", xml);
		// The debug entry is the only one checked for null. It turns on only for the exact texts
		// "true", "on" or "yes", and anything else leaves debug off.
		if (element != null) {
			if (element.Value == "true" || element.Value == "on" || element.Value == "yes")
				m_display_debug = true;
		}
	}
	
	void Start()
	{
		// Created before Load so the handlers have lists even if reading the XML throws.
		m_tracked_swipe = new List<int>();
		m_processed_swipe = new List<int>();

		XDocument doc = FileManager.m_instance.GetFile("Game/Input");
		Load(doc);

		// [NGUI] coordinates
		if (GameObject.FindObjectOfType(typeof(MenuManager)) != null) {
			m_guiLayer = LayerMask.NameToLayer("NGUI");
			m_guiCamera = UICamera.FindCameraForLayer(m_guiLayer).camera;

			FingerGestures.GlobalTouchFilter = FingerGesturesGlobalFilter;
		}
	}

	void OnEnable() 
	{
		// handle the tap gesture
		FingerGestures.OnFingerTap += HandlePrimary;

		// handle the swipe gesture (based on the 'old' one)
		FingerGestures.OnFingerDown += HandleFingerDown;
		FingerGestures.OnFingerUp += HandleFingerUp;
		FingerGestures.OnFingerMove += HandleFingerMove;

		// handle the press&drag gesture
		FingerGestures.OnFingerLongPress += HandleTetriary;
	}

	void OnDisable() 
	{
		// handle the tap gesture
		FingerGestures.OnFingerTap -= HandlePrimary;

		// handle the swipe gesture (based on the 'old' one)
		FingerGestures.OnFingerDown -= HandleFingerDown;
		FingerGestures.OnFingerUp -= HandleFingerUp;
		FingerGestures.OnFingerMove -= HandleFingerMove;

		// handle the press&drag gesture
		FingerGestures.OnFingerLongPress -= HandleTetriary;
	}

	void OnDestroy()
	{
		// The filter installed in Start reads this object's NGUI camera, so it goes with it.
		if (FingerGestures.GlobalTouchFilter == FingerGesturesGlobalFilter)
			FingerGestures.GlobalTouchFilter = null;
	}

	/// <summary>Handling tap</summary>
	public void HandlePrimary(int fingerId, Vector2 position) {
		if(Camera.main != null) {
			var point = Camera.main.ScreenPointToRay(position);
			RaycastHit hit;
			// The layer mask limits hits to the clickable area, and the tag check then limits
			// events to the field itself.
			if(Physics.Raycast(point, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
				if(hit.collider.CompareTag(Constants.tagClickableField)) {
					EventManager.RaiseOnInputOneVector(hit.point);
				}
			}
		}
	}

	/// <summary>Handling begin of swipe, whole gesture</summary>
	void HandleFingerDown(int fingerID, Vector2 position) {
		// I am not sure about Vector operator- overloading for NULL issues
		if(Camera.main != null) {
			var origin = Camera.main.ScreenPointToRay(position);
			RaycastHit hit;
			if(Physics.Raycast(origin, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
				// Any clickable-layer hit starts tracking, whatever its tag; the field tag is not
				// required to start a swipe.
				m_tracked_swipe.Add(fingerID);
			}
		}
	}

	/// <summary>Handling end of full gesture</summary>
	void HandleFingerUp(int fingerID, Vector2 position, float time) {
		// The long-pressed finger lifting ends the drag and raises the void event once.
		if(m_tetriary_finger_index == fingerID) {
			m_tetriary_finger_index= -1;
			EventManager.RaiseOnInputVoid();
		}

		if(m_tracked_swipe.Contains(fingerID)) {
			m_tracked_swipe.Remove(fingerID);
		}

		if(m_processed_swipe.Contains(fingerID)) {
			m_processed_swipe.Remove(fingerID);
		}
	}

	/// <summary>Handling input "movement" of each finger</summary>
	void HandleFingerMove(int fingerID, Vector2 position) {
		if(Camera.main != null) {
			var finger = FingerGestures.GetFinger(fingerID);

			// debug part of tetriary touch
			if(m_tetriary_finger_index == fingerID) {
				var origin = Camera.main.ScreenPointToRay(finger.Position);
				RaycastHit hit;
				if(Physics.Raycast(origin, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
					if(hit.collider.CompareTag(Constants.tagClickableField)) {
						EventManager.RaiseOnInputThreeVector(hit.point);
					} else {
						EventManager.RaiseOnInputVoid();
					}
				} else {
					EventManager.RaiseOnInputVoid();
				}
			}

			if(!m_processed_swipe.Contains(fingerID) && m_tracked_swipe.Contains(fingerID)) {
				// Seconds since this finger touched down. Example with a timeout of 0.5: a move at
				// 0.6 s returns here, and the finger stays tracked until it lifts.
				var time = Time.time - finger.StarTime;
				if(time > m_swipe_timeout) return;

				// Both thresholds must pass. Example: 200 units of screen travel in 0.25 s gives
				// 800, which must exceed m_swipe_velocity, and 200 must exceed m_swipe_distance.
				if((finger.DistanceFromStart / (time) > m_swipe_velocity) && (finger.DistanceFromStart > m_swipe_distance)) {
					var origin1 = Camera.main.ScreenPointToRay(finger.StartPosition);
					RaycastHit hit1;
					var origin2 = Camera.main.ScreenPointToRay(finger.Position);
					RaycastHit hit2;

					if(Physics.Raycast(origin1, out hit1, Mathf.Infinity, Constants.physicsLayerClickableArea) && 
					   Physics.Raycast(origin2, out hit2, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
						// The direction is normalised, so z lies in [-1, 1]. The check rejects
						// only swipes pointing almost straight toward -z (z <= -0.97). For
						// example, (0.6, 0, -0.8) passes and (0, 0, -1) is rejected.
						Vector3 direction = (hit2.point - hit1.point).normalized;
						if(direction.z > -(1-0.03f)) {
							EventManager.RaiseOnInputTwoVector(hit1.point, hit2.point);
							// Moving the finger from tracked to processed ensures the same touch
							// cannot fire a second swipe.
							m_processed_swipe.Add(fingerID);
							m_tracked_swipe.Remove(fingerID);
						}
					}
				}
			}
		}
	}
	
	/// <summary>Handling tetriary 'touch'</summary>
	void HandleTetriary(int fingerId, Vector2 position) {
		if(Camera.main != null) {
			// A long press cancels any pending swipe for this finger.
			if(m_tracked_swipe.Contains(fingerId)) {
				m_tracked_swipe.Remove(fingerId);
			}
			m_tetriary_finger_index = fingerId;

			var point = Camera.main.ScreenPointToRay(position);
			RaycastHit hit;
			if(Physics.Raycast(point, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
				if(hit.collider.CompareTag(Constants.tagClickableField)) {
					EventManager.RaiseOnInputThreeVector(hit.point);
				}
			}
		}
	}

	public bool FingerGesturesGlobalFilter(int fingerIndex, Vector2 position) {
		// Returning false drops the touch. That happens when a ray from the NGUI camera hits,
		// within 100 units, an enabled collider on an active object on the NGUI layer, so touches
		// over active UI never reach the gesture handlers.
		Ray ray = m_guiCamera.ScreenPointToRay(position);
		RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f, 1 << m_guiLayer);
		foreach (RaycastHit hit in hits) {
			if(hit.collider.enabled && hit.collider.gameObject.active) {
				return false;
			}
		}

		return true;
	}

	public void Reset() 
	{
		// The null checks cover a call that arrives before Start has created the lists.
		if(m_tracked_swipe != null)
			m_tracked_swipe.Clear();
		if(m_processed_swipe != null)
			m_processed_swipe.Clear();
	}	
}

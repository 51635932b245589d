/*
 * Keeps a camera rig centred on target: the parent acts as a pivot placed at the target's position
 * raised by height, and this object sits at local z equal to distance. Touches or the left mouse
 * button feed one began/moved/ended path that lets a drag rotate the pivot and pause following.
 * LateUpdate re-centres the pivot and, while a stick is in use, eases it back behind the target.
 */
using System;
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	public float distance = -1.5f;
	public float height = 0.2f;

	/// <summary>
	/// True from the first drag step until release; while set, LateUpdate leaves the pivot where
	/// the drag put it.
	/// </summary>
	bool dontFolow;

	Vector2 lastTapPoint;

	void Start()
	{
		Vector3 pos = transform.parent.position;
		Vector3 rot = transform.parent.rotation.eulerAngles;

		pos = target.position;
		pos.y += height;
		rot.y = target.transform.rotation.eulerAngles.y;

		transform.parent.position = pos;
		transform.parent.rotation = Quaternion.Euler(rot);
	}

	void Update()
	{
		if(World.isPausing())
		{
			return;
		}

		string op_sys = SystemInfo.operatingSystem;
		if(op_sys.Contains("iPhone") || op_sys.Contains("Android"))
		{
			UpdateTap();
		}
		else
		{
			UpdateClick();
		}
	}

	void _OnTouchBegan(Vector2 position)
	{
		lastTapPoint = position;
	}

	void _OnTouchMoved(Vector2 position)
	{
		// Dragging is ignored while any stick is off neutral, so the two inputs never rotate the
		// pivot together.
		foreach(ControllerStick stick in ControllerStick.instances)
		{
			if(!stick.isNeutral)
			{
				return;
			}
		}
		Vector2 delta = position - lastTapPoint;

		Vector3 pos = transform.parent.position;
		Vector3 rot = transform.parent.rotation.eulerAngles;

		pos = target.position;
		pos.y += height;
		// Pixels become degrees at one tenth: a drag 50 pixels right and 30 up adds 5 degrees of
		// yaw and 3 of pitch.
		rot.x += delta.y / 10;
		rot.y += delta.x / 10;

		transform.parent.position = pos;
		transform.parent.rotation = Quaternion.Euler(rot);

		dontFolow = true;

		lastTapPoint = position;
	}

	void _OnTouchEnded(Vector2 position)
	{
		lastTapPoint = Vector2.zero;
		dontFolow = false;
	}

	void UpdateTap()
	{
		foreach(Touch touch in Input.touches)
		{
			switch(touch.phase)
			{
			case TouchPhase.Began:
				_OnTouchBegan(touch.position);
				break;

			case TouchPhase.Moved:
				_OnTouchMoved(touch.position);
				break;

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				_OnTouchEnded(touch.position);
				break;
			}
		}
	}

	void UpdateClick()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_OnTouchBegan(Input.mousePosition);
		}
		else if (Input.GetMouseButton(0))
		{
			_OnTouchMoved(Input.mousePosition);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			_OnTouchEnded(Input.mousePosition);
		}
	}

	void LateUpdate()
	{
		if (!target)
			return;

		if(dontFolow)
		{
			return;
		}

		Vector3 pos = transform.parent.position;
		Vector3 localPos = transform.localPosition;

		//
		// Update position of parent object
		//
		pos = target.position;
		pos.y += height;

		//
		// Update position of this object
		// because moving and rotating method is different between object of parent and this
		//
		localPos.z = distance;

		//
		// Update any position
		//
		transform.parent.position = pos;
		transform.localPosition = localPos;

		//
		// If the player tap the left or right side of screen, do not set rotation
		// because it handle in ControlStick.cs
		//
		Vector2 rotLeft = ControllerStick.getInstance(ControllerStick.StickType.Move).EntryPercent();
		Vector2 rotRight = ControllerStick.getInstance(ControllerStick.StickType.Go).EntryPercent();

		if (!dontFolow)
		{
			Vector2 control = new Vector2(Mathf.Abs(rotLeft.x) + Mathf.Abs(rotRight.x), Mathf.Abs(rotLeft.y) + Mathf.Abs(rotRight.y));

			// Easing runs only with stick input, at a rate of 0.01 per frame plus 0.04 times the
			// summed absolute x entries, so one stick held fully sideways gives 0.05.
			if (control.x > 0 || control.y > 0)
			{
				Vector3 rotEuler = transform.parent.eulerAngles;

				//
				// Set rotation degree
				//
				rotEuler.x = Mathf.LerpAngle(rotEuler.x, 0f, 0.01f + 0.04f * control.x);
				rotEuler.y = Mathf.LerpAngle(rotEuler.y, target.eulerAngles.y, 0.01f + 0.04f * control.x);

				transform.parent.eulerAngles = rotEuler;
			}
		}
	}

	public void ChangeTarget(Transform _target, float _distance, float _height)
	{
		target = _target;
		// Stored negated: passing 1.5 puts this object at local z -1.5, as the default does.
		distance = -_distance;
		height = _height;
	}
}

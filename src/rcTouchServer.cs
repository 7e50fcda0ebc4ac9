using System;
using UnityEngine;

/// <summary>
/// Touch source for platforms without touches: the left mouse button is finger 0, with Unity's
/// phases, and the gyro is Input.gyro. Polled once a frame, on first use or in Update.
/// </summary>
public class rcTouchServer : MonoBehaviour
{
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public readonly int[] TouchIndices = { 0 };

	private Touch[] touches = new Touch[1];
	private int count = 0;
	private bool wasDown = false;
	private int polledFrame = -1;

	public Gyroscope Gyro { get { return Input.gyro; } }

	public int touchCount
	{
		get
		{
			Poll();
			return count;
		}
	}

	public Touch GetTouch(int index)
	{
		Poll();
		return touches[index];
	}

	private void Update()
	{
		Poll();
	}

	private void Poll()
	{
		if (polledFrame == Time.frameCount)
			return;
		polledFrame = Time.frameCount;

		bool down = Input.GetMouseButton(0);
		Vector2 pos = Input.mousePosition;
		Touch touch = touches[0];
		touch.deltaPosition = wasDown ? pos - touch.position : Vector2.zero;
		if (!down)
			touch.phase = TouchPhase.Ended;
		else if (!wasDown)
			touch.phase = TouchPhase.Began;
		else
			touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
		touch.position = pos;
		touches[0] = touch;
		count = (down || wasDown) ? 1 : 0;
		wasDown = down;
	}
}

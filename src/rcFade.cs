using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The persistent full-screen black curtain. LowerCurtains fades it in and RaiseCurtains fades it
/// out; the fade itself runs on this object in real time, so it finishes even while the game is
/// paused or the caller that waits on it goes away. A newer fade takes over from an older one.
/// </summary>
public class rcFade : MonoBehaviour
{
	private const float FadeTime = 0.5f;

	private float alpha = 0f;
	private int fadeId = 0;
	private Texture2D curtainTexture;

	public bool CurtainDown { get { return alpha >= 1f; } }
	public bool IsFadingDown { get; private set; }
	public bool IsFadingUp { get; private set; }

	public IEnumerator LowerCurtains()
	{
		return WaitForFade(1f);
	}

	public IEnumerator RaiseCurtains()
	{
		return WaitForFade(0f);
	}

	private IEnumerator WaitForFade(float target)
	{
		StartCoroutine(Fade(target));
		int id = fadeId;
		while (id == fadeId && alpha != target)
			yield return null;
	}

	private IEnumerator Fade(float target)
	{
		int id = ++fadeId;
		IsFadingDown = target > 0f;
		IsFadingUp = !IsFadingDown;

		float last = Time.realtimeSinceStartup;
		while (alpha != target)
		{
			yield return null;
			if (id != fadeId)
				yield break;
			float now = Time.realtimeSinceStartup;
			alpha = Mathf.MoveTowards(alpha, target, (now - last) / FadeTime);
			last = now;
		}
		IsFadingDown = IsFadingUp = false;
	}

	private void OnGUI()
	{
		if (alpha <= 0f)
			return;
		if (curtainTexture == null)
		{
			curtainTexture = new Texture2D(1, 1);
			curtainTexture.SetPixel(0, 0, Color.black);
			curtainTexture.Apply();
		}
		GUI.color = new Color(1f, 1f, 1f, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), curtainTexture);
	}
}

// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Action update, lateUpdate, fixedUpdate;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var e = Engine.Send(this, methodName, null) as IEnumerator;
			return e == null ? null : StartCoroutine(e);
		}
		public void StopAllCoroutines() { Engine.Stop(this); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
	}
}

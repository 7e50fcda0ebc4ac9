// Stand-in for Prime31's AbstractManager: one persistent GameObject that carries the plugin managers.
using System;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour
	{
		static GameObject managerObject;

		public static GameObject getPrime31ManagerGameObject()
		{
			if (managerObject == null)
			{
				managerObject = new GameObject("prime31");
				DontDestroyOnLoad(managerObject);
			}
			return managerObject;
		}

		public static void initialize(Type type)
		{
			GameObject go = getPrime31ManagerGameObject();
			if (go.GetComponent(type) == null)
				go.AddComponent(type);
		}
	}
}

/*
 * Stores an inspector-set level name; its Start and Update do nothing.
 */
using UnityEngine;

public class ProxyLayer : MonoBehaviour {
	public string LevelToProxyTo = string.Empty;
	
	private void Start () {
		
	}
	
	private void Update () {
		
	}
}

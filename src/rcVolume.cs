/*
 * Holds a single public volume value on a GameObject, with no behaviour.
 */
using UnityEngine;

public class rcVolume : MonoBehaviour {

	public float volume;
}

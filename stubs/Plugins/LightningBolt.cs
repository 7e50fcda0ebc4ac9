// Stand-in for Unity's example LightningBolt script: the bolt's end point; nothing is drawn.
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
	public Transform target;
}

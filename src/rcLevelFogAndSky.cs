/*
 * Holds inspector-set values for a level's sky cubemap, depth-effect end and colour, distance fog
 * range and colour, and sky fade distances; it has no behaviour of its own.
 */
using UnityEngine;

public class rcLevelFogAndSky : MonoBehaviour {

    public Cubemap skyCube;
    public float DepthEffectEnd;
    public Color32 DepthEffectColor;


    public float distanceStart = 10f;
    public float distanceEnd = 80f;
    public Color32 distanaceColor = new Color32(243, 242, 230, 255);

    public float skyFadeStart = 100f;
    public float skyFadeEnd = 110f;
}

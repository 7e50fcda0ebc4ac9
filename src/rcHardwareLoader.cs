/*
 * On Awake, spawns HighFidelityAsset at this object's position and rotation through
 * rcObjectMgr.SafeInstantiate and keeps the instance in obj.
 */
using UnityEngine;


public class rcHardwareLoader : MonoBehaviour
{
    public UnityEngine.GameObject LowFidelityAsset;
    public UnityEngine.GameObject HighFidelityAsset;

    private UnityEngine.GameObject obj;

    void Awake()
    {
        // When the asset is unset, nothing spawns and obj stays null.
        if (HighFidelityAsset != null)
        {
            obj = rcObjectMgr.SafeInstantiate(HighFidelityAsset, 
                                              transform.position,
                                              transform.rotation);
        }
    }
}

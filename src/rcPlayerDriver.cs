/*
 * Shows or hides every rcTurnOffRenderers component under this object; they are gathered once in
 * Start, so later-added children are not included.
 */
using UnityEngine;

public class rcPlayerDriver : MonoBehaviour {

    private rcTurnOffRenderers[] turnOffRenderers;

    void Start()
    {
        turnOffRenderers = gameObject.GetComponentsInChildren<rcTurnOffRenderers>();
    }

    public void Show()
    {
        foreach (rcTurnOffRenderers renderer in turnOffRenderers)
        {
            renderer.TurnOnRenderers();
        }
    }

    public void Hide()
    {
        foreach (rcTurnOffRenderers renderer in turnOffRenderers)
        {
            renderer.TurnOffRenderers();
        }
    }
}

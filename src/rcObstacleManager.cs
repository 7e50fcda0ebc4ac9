using UnityEngine;

/// <summary>
/// Hides every layout at start; they are shown again elsewhere when placed.
/// </summary>
public class rcObstacleManager : MonoBehaviour
{
    public rcObstacleLayout[] splines;
    public Camera gameplayCamera;
    public RunningGameMainController mainController;

    // Use this for initialization
    void Start()
    {
        
        for (int i=0; i<splines.Length; i++)
        {
            splines[i].gameObject.SetActive(false);
        }
    }
	
    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Exposes a public array of obstacle pattern prefabs and has no behaviour of its own.
 */
using UnityEngine;

public class rcObstaclePatterns : MonoBehaviour
{
    public GameObject[] obstaclePatternPrefabs;

    private void Start()
    {  
    }

    private void Update()
    {
    }    
}

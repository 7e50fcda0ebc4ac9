/*
 * Adds an rcSnowfallController at Awake and each frame gives it either the scene camera (not
 * centred) or m_GameCamera (centred on it), as m_UseSceneCamera selects.
 */
using UnityEngine;

public class rcSnowfallRenderTest : MonoBehaviour
{
    public Camera m_GameCamera;
    public Transform m_TestTransform;

    public bool m_UseSceneCamera = true;

    private rcSnowfallController m_Controller;
    private Camera m_SceneCamera;

    private void Awake()
    {
        Debug.Log("rcSnowfallRenderTest.Awake()");
        m_Controller = gameObject.AddComponent<rcSnowfallController>();
        m_Controller.TestTransform = m_TestTransform;
    }

    private void Update()
    {
        if (m_UseSceneCamera)
        {
            if (m_SceneCamera == null)
            {
                // FindSceneCamera returns null, so this lookup repeats every frame and the
                // controller gets a null camera.
                m_SceneCamera = FindSceneCamera();
            }
            m_Controller.GameCamera = m_SceneCamera;
            m_Controller.CentreAroundCamera = false;
        }
        else
        {
            m_Controller.GameCamera = m_GameCamera;
            m_Controller.CentreAroundCamera = true;
        }
    }

    private Camera FindSceneCamera()
    {
        return null;
    }
}

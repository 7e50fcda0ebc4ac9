/*
 * Draws this object's child text once into a 64 by 512 texture shown through targetMaterial, then
 * switches the object off. Awake builds the texture, Start sizes a disabled orthographic camera
 * from the child text, and LateUpdate renders it one time after a frame's delay.
 */
using UnityEngine;

public class rcDynamicHUDManager : MonoBehaviour
{
    Camera orthoCamera;
    public Color BackgroundColor;
    public bool Outlined;
    bool rendered = false;
    RenderTexture DigitTexture;
    /// <summary>
    /// Counted down in each LateUpdate. The first call only drops it from 1 to 0, so Render happens
    /// on the second LateUpdate.
    /// </summary>
    int frameDelay = 1;
    public Material targetMaterial;


    void Awake()
    {
        DigitTexture = new RenderTexture(16 * 4, 128 * 4, 0);

        DigitTexture.format = RenderTextureFormat.ARGB32;
        DigitTexture.wrapMode = TextureWrapMode.Clamp;
        DigitTexture.filterMode = FilterMode.Bilinear;
        DigitTexture.anisoLevel = 0;

        targetMaterial.SetTexture("_MainTex", DigitTexture);
    }

    void Start()
    {
        // The orthographic size is the largest positive local y of any child TextMesh, or 0 if
        // none sits above the origin.
        float OrthoSize = 0;
        TextMesh[] FormerMeshes = GetComponentsInChildren<TextMesh>();
        foreach (TextMesh meshes in FormerMeshes)
        {
            // want's the biggest mesh size
            if (meshes.transform.localPosition.y > OrthoSize)
            {
                OrthoSize = meshes.transform.localPosition.y;
            }
        }


        orthoCamera = gameObject.AddComponent<Camera>();
        orthoCamera.depth = 0;
        orthoCamera.clearFlags = CameraClearFlags.SolidColor;
        orthoCamera.backgroundColor = BackgroundColor;
        orthoCamera.orthographicSize = OrthoSize;
        orthoCamera.orthographic = true;
        orthoCamera.targetTexture = DigitTexture;
        // 64 / 512 gives an aspect of 0.125, matching the texture.
        orthoCamera.aspect = (float)DigitTexture.width / (float)DigitTexture.height;
        // Disabled so it draws only when LateUpdate calls Render.
        orthoCamera.enabled = false;

    }

    void Update()
    {

        if (Outlined)
        {
            rcGradientText[] FormerMeshes = GetComponentsInChildren<rcGradientText>();
            foreach (rcGradientText meshes in FormerMeshes)
            {
                // color if we want this screen to be outlined
                if (meshes.shadowPrefab != null)
                {
                    meshes.SetOutline(true);
                    meshes.SetColor(Color.red);
                    meshes.SetShadowColor(Color.white);
                }
            }
        }

        // disable this screen once it has been rendered
        if (rendered)
        {
            // Runs on the Update after the render frame.
            gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {    
        if (!rendered && frameDelay <= 0)
        {
            orthoCamera.Render();
            rendered = true;
        }
        frameDelay--;
    }
}

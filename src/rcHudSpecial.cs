/*
 * Builds a flat textured mesh whose size follows its material's main texture, measured so that
 * screen height equals one unit. AwakeVirtual makes sure a MeshFilter and MeshRenderer exist and
 * reads the texture from Material. StartVirtual then builds the mesh, so Material must have a
 * Texture2D main texture before Awake. The MirrorLeftHalf mode adds a horizontally flipped copy to
 * the right.
 */
using UnityEngine;

public class rcHudSpecial : rcHudElement
{
  public Material Material;
  /// <summary>
  /// Fraction of the mesh size the pivot is shifted by: (0,0) puts the top-left corner at the
  /// pivot, (0.5,0.5) centres the mesh.
  /// </summary>
  public Vector2 Origin = Vector2.zero;
  /// <summary>
  /// Only MirrorLeftHalf changes the mesh; every other value yields the single quad.
  /// </summary>
  public MirrorModeType MirrorMode = MirrorModeType.None;

  private MeshFilter meshFilter;

  private Texture2D texture;

  public enum MirrorModeType
  {
    None,
    MirrorLeftHalf,
    MirrorTopLeftQuarter,
  };

  // Use this for initialization
  protected override void AwakeVirtual()
  {
    base.AwakeVirtual();

    meshFilter = gameObject.GetComponent<MeshFilter>();

    if (meshFilter == null)
    {
      meshFilter = gameObject.AddComponent<MeshFilter>();
      gameObject.AddComponent<MeshRenderer>();
    }

    renderer.material = Material;
    texture = Material.mainTexture as Texture2D;
  }

  protected override void StartVirtual()
  {
    base.StartVirtual();

    meshFilter.sharedMesh = CreatePlaneMesh();
  }
	
	// Update is called once per frame
	void Update () {
	
	}

  Mesh CreatePlaneMesh()
  {
    Mesh m = new Mesh();

    // A 256-pixel texture on a 768-pixel-high screen gives a width of about 0.333.
    float width = texture.width / (float)Screen.height;
    float height = texture.height / (float)Screen.height;

    int vertices = 4;
    int indices = 6;

    if (MirrorMode == MirrorModeType.MirrorLeftHalf)
    {
      vertices = 8;
      indices = 12;
    }

    Vector3[] newVertices = new Vector3[vertices];
    Vector2[] newUV = new Vector2[vertices];
    int[] newTriangles = new int[indices * 3];

    Vector3[] verticesLeft = new Vector3[]
    {   
      new Vector3(0,0,0),
      new Vector3(width,0,0),
      new Vector3(width,-height,0),
      new Vector3(0,-height,0),
    };
    Vector2[] uvLeft = new Vector2[]
    { (Vector2)new Vector3(0, 1),
      (Vector2)new Vector3(1, 1),
      (Vector2)new Vector3(1, 0),
      (Vector2)new Vector3(0, 0),
    };
    // Two triangles over corners 0 top-left, 1 top-right, 2 bottom-right and 3 bottom-left; the
    // quad extends right and down from the origin.
    int[] trianglesLeft = { 1, 3, 0, 2, 3, 1 };

    Vector3[] verticesRight = new Vector3[]
    {   
      new Vector3(width,0,0),
      new Vector3(width*2,0,0),
      new Vector3(width*2,-height,0),
      new Vector3(width,-height,0),
    };
    // U runs 1 to 0 across the right quad, so it shows the texture flipped horizontally against
    // the left half.
    Vector2[] uvRight = new Vector2[]
    {   
      new Vector2(1,1), new Vector2(0,1),
      new Vector2(0,0), new Vector2(1,0),
    };
    int[] trianglesRight = { 5, 7, 4, 6, 7, 5 };

    if (MirrorMode == MirrorModeType.MirrorLeftHalf)
    {
      verticesLeft.CopyTo(newVertices, 0);
      verticesRight.CopyTo(newVertices, 4);
      uvLeft.CopyTo(newUV, 0);
      uvRight.CopyTo(newUV, 4);
      trianglesLeft.CopyTo(newTriangles, 0);
      trianglesRight.CopyTo(newTriangles, 6);

      // Doubled so the Origin offset below covers both halves.
      width *= 2;
    }
    else
    {
      newVertices = verticesLeft;
      newUV = uvLeft;
      newTriangles = trianglesLeft;
    }

    // apply offset
    for (int i = 0; i < newVertices.Length; i++)
    {
      // Shifts the mesh left and up by the Origin fraction of its full size, placing that point of
      // the mesh at the object's pivot.
      newVertices[i].x -= (Origin.x * width);
      newVertices[i].y += (Origin.y * height);
    }

    m.vertices = newVertices;
    m.uv = newUV;
    m.triangles = newTriangles;

    return m;
  }
}

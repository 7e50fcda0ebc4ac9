/*
 * Data holder pairing a sector map with a mesh, plus hidden bottom and top offset arrays that
 * default to -1 and 1.
 */
using UnityEngine;
using Diag = System.Diagnostics;



public class rcSectorMapMesh : MonoBehaviour
{
  public rcSectorMap sectorMap;

  public Mesh mesh;

  [HideInInspector]
    public float[] offsetBottom = {-1};

  [HideInInspector]
    public float[] offsetTop = {1};
}

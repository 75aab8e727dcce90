/*
 * Builds a renderable mesh with the outline of the PolygonCollider2D on the same object, once in
 * Start, by copying the collider's points into vertices at z = 0 and fanning triangles out from
 * the first point.
 */
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PolygonColliderToMesh : MonoBehaviour
{
    void Start()
    {
        PolygonCollider2D poly = GetComponent<PolygonCollider2D>();
        MeshFilter mf = GetComponent<MeshFilter>();
        mf.mesh = CreateMeshFromCollider(poly);
    }
    Mesh CreateMeshFromCollider(PolygonCollider2D poly)
    {
        //points
        Vector2[] points2D = poly.points;
        Vector3[] vertices3D = new Vector3[points2D.Length];
        
        for (int i = 0; i < points2D.Length; i++)
        {
            //2d point to 3d
            vertices3D[i] = points2D[i];
        }
        
        // triangulation
        int[] triangles = new int[(points2D.Length - 2) * 3];
        // Fan from point 0: five points give (0,1,2), (0,2,3), (0,3,4), three triangles and nine
        // indices; this covers a convex outline and needs at least three points.
        for (int i = 0; i < points2D.Length - 2; i++)
        {
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }
        
        //create mesh
        Mesh mesh = new Mesh();
        mesh.vertices = vertices3D;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        
        return mesh;
    }
}

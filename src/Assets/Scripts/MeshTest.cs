/*
 * Runs in the editor as well as in play. On Start, it replaces the MeshFilter's mesh with a
 * generated quad whose far edge is shifted sideways.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class MeshTest : MonoBehaviour {

	public float width = 1f;
	public float height = 1f;
	public float gradient = 10f;

	// Use this for initialization
	private void Start () {
		MeshFilter mesh_filter = GetComponent<MeshFilter> ();
		// Removes the mesh generated by an earlier Start before the new one is assigned.
		if (mesh_filter.sharedMesh != null && mesh_filter.sharedMesh.name == "TileMesh")
			DestroyImmediate (mesh_filter.sharedMesh);
		Mesh mesh = new Mesh ();
		mesh.name = "TileMesh";
		mesh_filter.mesh = mesh;
	
		float halfWidth = width * 0.5f;
		float halfHeight = height * 0.5f;

		// All corners sit at y = 1, and the far edge shifts by gradient along x. With width 1,
		// height 1 and gradient 10, the far corners are at x = 9.5 and 10.5.
		Vector3[] vertices = new Vector3[4]
		{
			new Vector3(-halfWidth, 1, -halfHeight),
			new Vector3(halfWidth, 1, -halfHeight),
			new Vector3(-halfWidth + gradient, 1, halfHeight),
			new Vector3(halfWidth + gradient, 1, halfHeight)
		};

		// Both triangles wind clockwise seen from above, so the face points up, matching the
		// normals.
		int[] triangles = new int[6]
		{
			0, 2, 1,
			2, 3, 1
		};

		Vector3[] normals = new Vector3[4]
		{
			Vector3.up,
			Vector3.up,
			Vector3.up,
			Vector3.up
		};

		Vector2[] uv = new Vector2[4]
		{
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(0, 1),
			new Vector2(1, 1)
		};

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.normals = normals;
		mesh.uv = uv;
	}
}

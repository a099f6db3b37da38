/*
 * Builds a flat ring mesh: pointCount pairs of outer and inner vertices around the circle, joined
 * by two triangles per segment. Line thickness follows the camera's orthographic size. Changes to
 * size, color or zoom show only when RenderCircle runs again.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode]
public class Circle : MonoBehaviour {

	Mesh lmesh;

	public GameController game;

	public Color lineColor = Color.white;
	public int pointCount = 100;
	public float lineThickness = 1.0f;
	float actualLineThickness;
	public float size;

	public bool constantThickness;

	void Start()
	{
		actualLineThickness = lineThickness;
		RenderCircle();
	}

	public void RenderCircle() {
		// At orthographic size 192 the ring is lineThickness thick; at 384 it is twice as thick in
		// world units, so its on-screen width holds.
		actualLineThickness = lineThickness * Camera.main.orthographicSize / 192;

		// The mesh is created once and reused on later renders.
		if(lmesh == null) {
			lmesh = new Mesh();
			GetComponent<MeshFilter>().sharedMesh = lmesh;
		}
		lmesh.Clear();

		Vector3[] vertices = new Vector3[pointCount * 2];
		Color[] colors = new Color[pointCount * 2];
		Vector2[] uvs = new Vector2[pointCount * 2];
		int[] tris = new int[(pointCount * 2) * 3];

		for(int i = 0; i < pointCount; i++) {
			float radians = (float)i / pointCount * Mathf.PI * 2;
			
			float outerRadiusX = size * Mathf.Cos(radians);
			float outerRadiusY = size * Mathf.Sin(radians);
			float innerRadiusX = (size - actualLineThickness) * Mathf.Cos(radians);
			float innerRadiusY = (size - actualLineThickness) * Mathf.Sin(radians);
			
			int index = i * 2;
			vertices[index] = new Vector3(outerRadiusX, outerRadiusY, 0);
			vertices[index+1] = new Vector3(innerRadiusX, innerRadiusY, 0);

			colors[index] = lineColor;
			colors[index + 1] = lineColor;

			uvs[index] = new Vector2(1, 1);
			uvs[index+1] = new Vector2(1, 0);
		}
		for(int i = 0; i < pointCount; i++) { 
			int index = (i) * 2;
			// The last segment joins back to vertices 0 and 1 to close the ring.
			if(i == pointCount - 1) {
				tris[i * 6] = index;
				tris[i * 6 + 1] = index + 1;
				tris[i * 6 + 2] = 0;
				tris[i * 6 + 3] = index + 1;
				tris[i * 6 + 4] = 1;
				tris[i * 6 + 5] = 0;
			} else {
				tris[i * 6] = index;
				tris[i * 6 + 1] = index + 1;
				tris[i * 6 + 2] = index + 2;
				tris[i * 6 + 3] = index + 1;
				tris[i * 6 + 4] = index + 3;
				tris[i * 6 + 5] = index + 2;
			}
		}

		lmesh.vertices = vertices;
		lmesh.uv = uvs;
		lmesh.triangles = tris;
		lmesh.colors = colors;
	}
}

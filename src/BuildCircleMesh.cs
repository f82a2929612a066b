using UnityEngine;

/// <summary>
/// Builds the turn timer's ring as a flat mesh. The arc runs clockwise from startAngle round to a
/// full turn, so it shrinks as TurnIndicator raises startAngle through the turn.
/// </summary>
public class BuildCircleMesh : MonoBehaviour {

	public float startAngle = 0f;
	public float radius = 1.5f;
	public float innerRadius = 1.2f;
	public int segments = 60;		// segments in a full circle

	private Mesh mesh;
	private float builtAngle = -1f;

	public void Awake () {
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
	}

	// Built after TurnIndicator has set this frame's angle in its Update.
	public void LateUpdate () {
		if (startAngle == builtAngle) return;
		builtAngle = startAngle;
		BuildArc();
	}

	void BuildArc () {
		mesh.Clear();
		float arc = 360f - startAngle;
		// Nothing is left to draw once the angle reaches a full turn (or is not a number yet).
		if (!(arc > 0f)) return;
		if (arc > 360f) arc = 360f;

		int steps = Mathf.Max(1, Mathf.CeilToInt(arc / 360f * segments));
		Vector3[] vertices = new Vector3[(steps + 1) * 2];
		int[] triangles = new int[steps * 6];
		for (int s = 0; s <= steps; s++) {
			float angle = (360f - arc + arc * s / steps) * Mathf.Deg2Rad;
			Vector3 direction = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
			vertices[s * 2] = direction * innerRadius;
			vertices[s * 2 + 1] = direction * radius;
		}
		// Two triangles a segment, wound clockwise seen from above.
		for (int s = 0; s < steps; s++) {
			triangles[s * 6] = s * 2;
			triangles[s * 6 + 1] = s * 2 + 1;
			triangles[s * 6 + 2] = s * 2 + 3;
			triangles[s * 6 + 3] = s * 2;
			triangles[s * 6 + 4] = s * 2 + 3;
			triangles[s * 6 + 5] = s * 2 + 2;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
	}
}

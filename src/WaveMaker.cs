/*
 * Makes each mesh vertex bob along local z. Each vertex drifts toward a random target at waveSpeed
 * per second and picks a new target within waveIntensity of zero once it arrives. Normals are
 * recalculated every frame.
 */
using UnityEngine;

public class WaveMaker : MonoBehaviour {
	private Mesh m;
	private Vector3[] verts;
	private Vector3[] newVertTarget;

	public float waveIntensity = 0.2f;
	public float waveSpeed = 0.5f;
	// Use this for initialization
	void Start () {
		m = gameObject.GetComponent<MeshFilter>().mesh;
		verts = m.vertices;
		newVertTarget = verts;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3[] v = m.vertices;
		
		for(int i = 0; i < verts.Length; i++)
		{
			// The tolerance applies to the squared distance.
			if (!V3Equals(v[i], newVertTarget[i], 0.00000001f))
			{
				v[i] = Vector3.MoveTowards(v[i], newVertTarget[i], Time.deltaTime * waveSpeed);
			}

			else
			{
				newVertTarget[i].z = Random.Range(-waveIntensity, waveIntensity);
			}
		}

		m.vertices = v;
		m.RecalculateNormals();
	}

	private bool V3Equals(Vector3 a, Vector3 b, float p)
	{
		return (a - b).sqrMagnitude < p;
	}
}

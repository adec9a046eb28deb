/*
 * Draws a two-point line from this object to target every frame, or collapses it to a single point
 * when there is no target.
 */
using UnityEngine;

public class FishingLine : MonoBehaviour {
    [HideInInspector] public Transform target;
    private LineRenderer lineRenderer;

    void Start() {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.SetVertexCount(2);

        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, transform.position);
    }

    /// <summary>
    /// LateUpdate runs after other objects have moved in Update, so the line follows them without a
    /// frame of lag.
    /// </summary>
    void LateUpdate() {
        lineRenderer.SetPosition(0, transform.position);
        if (this.target != null) {
            lineRenderer.SetPosition(1, target.position);
        } else {
            lineRenderer.SetPosition(1, transform.position);
        }

    }

    public void SetTarget(Transform trgt) {
        this.target = trgt;
    }
}

/*
 * Moves the camera toward a followed transform on X and Y separately, with a dead zone around the
 * offset-shifted camera centre. An axis starts following once the target is farther than its
 * radius and stops once it is within radius times keepDistance. Init snaps the camera onto the
 * target, keeping the camera's own z.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private Transform toFollow;
    [SerializeField] private Vector2 offset;

    [SerializeField] private float radiusX = 1f;
    [SerializeField] private float radiusY = 1f;

    [SerializeField] private float speed = 0.1f;
    [SerializeField, Range(0f, 1f)] float keepDistance = 0.5f;

    /// <summary>
    /// These flags persist between physics steps, so between radius*keepDistance and radius an axis
    /// keeps its previous state; with radiusX 1 and keepDistance 0.5, following starts beyond 1 and
    /// stops below 0.5.
    /// </summary>
    bool followX = false, followY = false;

    public void Init()
    {
        var pos = toFollow.position;
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    void FixedUpdate()
    {
        var diff = (Vector2)toFollow.position - ((Vector2)transform.position + offset);

        if (Mathf.Abs(diff.x) > radiusX)
            followX = true;
        else if (Mathf.Abs(diff.x) < radiusX * keepDistance)
            followX = false;

        if (followX)
        {
            // Each step closes speed times the gap (gap 3, speed 0.1 moves 0.3); once the gap is
            // no larger than speed, the camera x is set straight to the target's x.
            if (Mathf.Abs(diff.x) > this.speed)
                transform.position += new Vector3(diff.x, 0, 0) * this.speed;
            else
                transform.position = new Vector3(toFollow.position.x, transform.position.y, transform.position.z);
        }

        if (Mathf.Abs(diff.y) > radiusY)
            followY = true;
        else if (Mathf.Abs(diff.y) < radiusY * keepDistance)
            followY = false;

        if (followY)
        {
            if (Mathf.Abs(diff.y) > this.speed)
                transform.position += new Vector3(0, diff.y, 0) * this.speed;
            else
                transform.position = new Vector3(transform.position.x, toFollow.position.y, transform.position.z);
        }

    }


    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position + (Vector3)offset, new Vector3(radiusX * 2, radiusY * 2, 0));
    }
}

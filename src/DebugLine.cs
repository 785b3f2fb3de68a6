/*
 * Each frame while Target is set, draws an editor debug line to Target and stretches Line2D into a
 * bar spanning the gap, raised above the midpoint.
 */
using UnityEngine;

public class DebugLine : MonoBehaviour
{
    public Transform Target;
    public Transform Line2D;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Target != null)
        {
            Debug.DrawLine(transform.position, Target.position);

            // For example, positions (0,0,0) and (4,0,2) give (2,0,1), which becomes (2,1.5,1)
            // after the lift.
            Vector3 midpoint = transform.position + (Target.position - transform.position) * 0.5f;
            midpoint.y = midpoint.y + 1.5f;
            Line2D.position = midpoint;

            float DistanceLine = Vector3.Distance(transform.position, Target.position);
            // The depth scale grows with distance, for example 3 units gives 30.
            Line2D.localScale = new Vector3(10.0f, 1.0f, DistanceLine * 10);

            Vector3 diff = Target.transform.position - Line2D.transform.position;
            diff.z = 0.0f;
            float rad = Mathf.Atan2(diff.z, diff.x);

            // This points Line2D's local z axis, the stretched one, along the gap.
            Line2D.transform.forward = (Target.position - transform.position).normalized;
        }
    }
}

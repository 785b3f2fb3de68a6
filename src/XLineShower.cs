using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows lines in the scene as pairs of draw points under this object, the start's DebugLine aimed
/// at the end, the way CornersLogic shows a segment.
/// </summary>
public class XLineShower : MonoBehaviour
{
    public GameObject PrefDrawPoint;

    public void ClearAll()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void DrawLines(List<Xline> lines)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            GameObject startPoint = Instantiate(PrefDrawPoint, transform);
            startPoint.transform.position = lines[i].StartPoint;
            GameObject endPoint = Instantiate(PrefDrawPoint, transform);
            endPoint.transform.position = lines[i].EndPoint;
            startPoint.GetComponent<DebugLine>().Target = endPoint.transform;
        }
    }
}

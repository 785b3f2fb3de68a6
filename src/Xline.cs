/*
 * Straight segment; IsLineTerminator marks where export lowers or raises the tool.
 */
using UnityEngine;

public class Xline
{
    public Vector3 StartPoint;
    public Vector3 EndPoint;
    public bool IsLineTerminator;

}

/*
 * Clones the corner-square prefab twice under LineParent, connects the two with ConnectCorners and
 * checks which target corner each start corner's DebugLine is aimed at, and that every sub-line
 * ends on an edge inset by the tool tip; also checks the closest and furthest corner lookups,
 * their tie-break and an empty corner list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CornersLogicTests
{
    private const float ToolTipSize = 0.1f;

    private static CornersLogic NewSquare(ExampleScene scene, Vector3 position)
    {
        // Instantiate remaps CornersLogic's corner references to the clone's own children, so each
        // square carries its own corners.
        GameObject square = UnityEngine.Object.Instantiate(scene.PrefCornerSquare, scene.LineParent);
        square.transform.position = position;
        return square.GetComponent<CornersLogic>();
    }

    private static Transform CornerNamed(CornersLogic square, string name)
    {
        switch (name)
        {
            case "LB": return square.LB.transform;
            case "RB": return square.RB.transform;
            case "LT": return square.LT.transform;
            case "RT": return square.RT.transform;
            default: return null;
        }
    }

    // On the edge of the unit square around centre, inset by the tool tip.
    private static bool OnInsetEdge(Vector3 point, Vector3 centre)
    {
        float dx = Math.Abs(point.x - centre.x);
        float dz = Math.Abs(point.z - centre.z);
        // Chebyshev distance: a point is on the inset edge when the larger of |dx| and |dz| is 0.5
        // - 0.1 = 0.4, e.g. (2.4, 0, 2.1) around (2, 0, 2).
        return Math.Abs(Math.Max(dx, dz) - (0.5f - ToolTipSize)) < 1e-4f;
    }

    // layout: the corners that LB, RB, LT and RT are aimed at, "-" for none; the target's corners,
    // or the square's own when the target is at the same place.
    [Theory]
    [InlineData(1, 0, "RB - RT -")]
    [InlineData(-1, 0, "- LB - LT")]
    [InlineData(0, 1, "LT RT - -")]
    [InlineData(0, -1, "- - LB RB")]
    [InlineData(1, 1, "RT RB LT -")]
    [InlineData(-1, 1, "LB LT - RT")]
    [InlineData(1, -1, "LB - RB RT")]
    [InlineData(-1, -1, "- RB LT LB")]
    [InlineData(0, 0, "RB LB RT LT")]
    public void ConnectCornersPicksTheLayoutAndKeepsSubLinesOnTheInsetEdges(int x, int z, string layout)
    {
        ExampleScene scene = new ExampleScene();
        Vector3 here = new Vector3(2f, 0f, 2f);
        Vector3 there = here + new Vector3(x, 0f, z);
        CornersLogic start = NewSquare(scene, here);
        CornersLogic end = NewSquare(scene, there);

        start.ConnectCorners(end, ToolTipSize, 1f, LineRunner.EnumPathingMode.Diagonal);

        // With no offset both squares share a place, so the layout names the start square's own
        // corners.
        CornersLogic aimedAt = x == 0 && z == 0 ? start : end;
        string[] names = layout.Split(' ');
        DebugLine[] corners = { start.LB, start.RB, start.LT, start.RT };
        for (int i = 0; i < corners.Length; i++)
        {
            // "-" reaches the default case and gives null, so Assert.Same then requires that
            // corner to have no Target.
            Assert.Same(CornerNamed(aimedAt, names[i]), corners[i].Target);
        }
        Assert.NotEmpty(start.TheSubLines);
        foreach (Xline line in start.TheSubLines)
        {
            Assert.True(OnInsetEdge(line.StartPoint, here) || OnInsetEdge(line.StartPoint, there), "start " + line.StartPoint);
            Assert.True(OnInsetEdge(line.EndPoint, here) || OnInsetEdge(line.EndPoint, there), "end " + line.EndPoint);
        }
    }

    [Fact]
    public void FindsTheClosestAndFurthestCornerKeepingTheFirstOnATie()
    {
        CornersLogic square = NewSquare(new ExampleScene(), Vector3.zero);

        // From (2, 0, 2), RT at (0.5, 0.5) is about 2.12 away and LB at (-0.5, -0.5) about 3.54.
        Assert.Same(square.RT.transform, square.FindClosestCornerTo(new Vector3(2f, 0f, 2f)));
        Assert.Same(square.LB.transform, square.FindFurthestCornerTo(new Vector3(2f, 0f, 2f)));
        // The centre is as far from every corner, so both keep the first in Corners.
        Assert.Same(square.Corners[0], square.FindClosestCornerTo(Vector3.zero));
        Assert.Same(square.Corners[0], square.FindFurthestCornerTo(Vector3.zero));

        square.Corners = new List<Transform>();
        Assert.Null(square.FindClosestCornerTo(Vector3.zero));
        Assert.Null(square.FindFurthestCornerTo(Vector3.zero));
    }
}

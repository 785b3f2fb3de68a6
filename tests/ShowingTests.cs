/*
 * Checks that the X line shower turns each line into a pair of child points joined by a DebugLine,
 * and that ClearAll marks them destroyed. Also checks that, after one frame, a DebugLine moves,
 * scales and turns its Line2D to span from its own point to its target.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShowingTests
{
    [Fact]
    public void XLineShowerShowsEachLineAsAJoinedPairOfPointsAndClearsThem()
    {
        ExampleScene scene = new ExampleScene();
        Transform shower = scene.TheXLineShower.transform;
        List<Xline> lines = new List<Xline>
        {
            new Xline { StartPoint = new Vector3(1f, 0f, 2f), EndPoint = new Vector3(3f, 0f, 2f) },
            new Xline { StartPoint = new Vector3(3f, 0f, 2f), EndPoint = new Vector3(3f, 0f, 5f) },
        };

        scene.TheXLineShower.DrawLines(lines);

        // Two lines give four children, one start point and one end point for each line.
        Assert.Equal(4, shower.childCount);
        for (int i = 0; i < lines.Count; i++)
        {
            Transform start = shower.GetChild(2 * i);
            Assert.Equal(lines[i].StartPoint, start.position);
            Assert.Same(shower.GetChild(2 * i + 1), start.GetComponent<DebugLine>().Target);
            Assert.Equal(lines[i].EndPoint, start.GetComponent<DebugLine>().Target.position);
        }

        scene.TheXLineShower.ClearAll();

        for (int i = 0; i < shower.childCount; i++)
        {
            // Every child still under the shower must carry the destroyed flag.
            Assert.True(shower.GetChild(i).gameObject.destroyed);
        }
    }

    [Fact]
    public void DebugLinePlacesItsLine2DBetweenItselfAndTheTargetInAFrame()
    {
        ExampleScene scene = new ExampleScene();
        GameObject point = Object.Instantiate(scene.PrefDrawPoint, scene.LineParent);
        GameObject target = Object.Instantiate(scene.PrefDrawPoint, scene.LineParent);
        point.transform.position = new Vector3(1f, 0f, 1f);
        target.transform.position = new Vector3(4f, 0f, 5f);
        DebugLine line = point.GetComponent<DebugLine>();
        // Only the first point gets a target, so the second is left without one for the last
        // assert.
        line.Target = target.transform;

        scene.RunFrame();

        // x and z are the midpoint of the two points: (1+4)/2 = 2.5 and (1+5)/2 = 3.
        Assert.True(new Vector3(2.5f, 1.5f, 3f) == line.Line2D.position);
        // The points are 5 apart (3 in x, 4 in z), and z is 50, ten times that distance.
        Assert.True(new Vector3(10f, 1f, 50f) == line.Line2D.localScale);
        // Forward is the unit direction (3, 0, 4) / 5.
        Assert.True(new Vector3(0.6f, 0f, 0.8f) == line.Line2D.forward);
        // A point without a target leaves its Line2D where it was.
        Assert.True(Vector3.zero == target.GetComponent<DebugLine>().Line2D.localPosition);
    }
}

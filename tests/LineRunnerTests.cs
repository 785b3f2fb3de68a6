/*
 * Runs pictures through StartLineRunner and one frame in different quality and pathing modes, then
 * checks TheLines against the G-code written to a temporary file; two tests call RunLine and
 * ExportToGcode directly. xUnit builds a new instance for each test, so each test gets its own
 * file, deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LineRunnerTests : IDisposable
{
    private readonly string gcodeFile = Path.GetTempFileName();

    public void Dispose()
    {
        File.Delete(gcodeFile);
    }

    // Loads a picture and runs StartLineRunner and a frame as the example program does, with a
    // 0.1 tool tip unless told, SafeZPos 5 and layerHeight 0.5.
    private ExampleScene Run(string picture, LineRunner.EnumQualityMode quality, LineRunner.EnumPathingMode pathing, float toolTipSize = 0.1f)
    {
        ExampleScene scene = new ExampleScene();
        scene.TheBitmap.LoadBitmap(TestData.Picture(picture));
        // Arguments in Program's order: accuracy 1, the tool tip, spindle speed 10000, feed rate
        // 300, SafeZPos 5, layerHeight 0.5 and depth 1.
        scene.TheLineRunner.StartLineRunner(gcodeFile, 1f, toolTipSize, 10000, 300, 5f, 0.5f, 1f, quality, pathing);
        scene.RunFrame();
        return scene;
    }

    // The moves made with the tool lowered, each from the point before it.
    private static List<(Vector3, Vector3)> Cuts(IEnumerable<string> gcode)
    {
        List<(Vector3, Vector3)> cuts = new List<(Vector3, Vector3)>();
        Vector3? last = null;
        foreach (string line in gcode)
        {
            // A lowering ("G1 Z-") or a raising ("G1Z", no space) breaks the chain, so a cut only
            // joins two consecutive G1 X lines written while the tool stays down; G0 rapid moves
            // match neither branch and are skipped.
            if (line.StartsWith("G1 Z-") || line.StartsWith("G1Z"))
            {
                last = null;
            }
            else if (line.StartsWith("G1 X"))
            {
                string[] parts = line.Split(' ');
                // G-code Y is read into z, the axis the bitmap's rows were laid along.
                Vector3 point = new Vector3(float.Parse(parts[1].Substring(1), CultureInfo.InvariantCulture), 0f,
                    float.Parse(parts[2].Substring(1), CultureInfo.InvariantCulture));
                if (last.HasValue)
                {
                    cuts.Add((last.Value, point));
                }
                last = point;
            }
        }
        return cuts;
    }

    private static (Vector3, Vector3)[] Ends(List<Xline> lines)
    {
        return lines.Select(line => (line.StartPoint, line.EndPoint)).ToArray();
    }

    [Fact]
    public void LongestLinesTurnsAFilledRectangleIntoGcode()
    {
        // rectangle.png, 6 x 5: pixels x 1..4, y 1..3 dark, a light border around them.
        ExampleScene scene = Run("rectangle.png", LineRunner.EnumQualityMode.LongestLines, LineRunner.EnumPathingMode.Diagonal);

        string[] gcode = File.ReadAllLines(gcodeFile);
        // A fixed start: absolute positioning, a first Z move at feed 300 and the spindle started
        // at 10000.
        Assert.Equal(new[] { "G90", "G1 Z3 F300", "M03 S10000" }, gcode.Take(3));
        Assert.Equal(new[] { "M05", "M02" }, gcode.Skip(gcode.Length - 2));
        int runs = scene.TheLineRunner.TheLines.Count;
        Assert.True(runs > 0);
        // Each entry of TheLines is lowered once to minus layerHeight and raised once to SafeZPos.
        Assert.Equal(runs, gcode.Count(line => line == "G1 Z-0.5"));
        Assert.Equal(runs, gcode.Count(line => line == "G1Z5"));
        // Every cut stays inside the rectangle's pixel squares, and passes through each of them.
        HashSet<(int, int)> cutPixels = new HashSet<(int, int)>();
        foreach ((Vector3 from, Vector3 to) in Cuts(gcode))
        {
            // Pixels x 1..4 and y 1..3 reach half a unit past their centres, hence 0.5 to 4.5 and
            // 0.5 to 3.5.
            Assert.All(new[] { from, to }, end => Assert.True(end.x >= 0.5f && end.x <= 4.5f && end.z >= 0.5f && end.z <= 3.5f, end.ToString()));
            // Samples each cut every hundredth of its length and rounds to the nearest pixel
            // centre; 12 distinct pixels matches the whole 4 x 3 block.
            for (float t = 0f; t <= 1f; t += 0.01f)
            {
                Vector3 point = from + (to - from) * t;
                cutPixels.Add(((int)Math.Round(point.x), (int)Math.Round(point.z)));
            }
        }
        Assert.Equal(12, cutPixels.Count);
    }

    [Fact]
    public void LeastLiftsCutsEachRunOnceAndGoesBackWhereTracingTurns()
    {
        // bar_with_bump.png, 5 x 2: the bottom row dark, and the pixel above its middle.
        ExampleScene scene = Run("bar_with_bump.png", LineRunner.EnumQualityMode.LeastLifts, LineRunner.EnumPathingMode.Diagonal);

        // The bar, the way back to the pixel beside the bump, then the bump.
        Assert.Equal(new[]
        {
            (new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f)),
            (new Vector3(4f, 0f, 0f), new Vector3(3f, 0f, 0f)),
            (new Vector3(2f, 0f, 1f), new Vector3(2f, 0f, 1f)),
        }, Ends(scene.TheLineRunner.TheLines));
        // Three lowerings for three lines: each entry of TheLines is cut with one lowering.
        Assert.Equal(3, File.ReadAllLines(gcodeFile).Count(line => line == "G1 Z-0.5"));
    }

    [Fact]
    public void LeastLiftsStartsAgainWhereTheSearchBackFindsNothing()
    {
        // two_shapes.png, 5 x 3, top row first; # dark:
        //   ###..
        //   .....
        //   ....#
        ExampleScene scene = Run("two_shapes.png", LineRunner.EnumQualityMode.LeastLifts, LineRunner.EnumPathingMode.Diagonal);

        // The top row of the drawing is z = 2 and the lone pixel at the bottom right is (4, 0, 0);
        // no slot links the two shapes.
        Assert.Equal(new[]
        {
            (new Vector3(0f, 0f, 2f), new Vector3(2f, 0f, 2f)),
            (new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 0f)),
        }, Ends(scene.TheLineRunner.TheLines));
        Assert.Equal(2, File.ReadAllLines(gcodeFile).Count(line => line == "G1 Z-0.5"));
    }

    [Theory]
    [InlineData(LineRunner.EnumQualityMode.LeastLifts)]
    [InlineData(LineRunner.EnumQualityMode.LongestLines)]
    public void AToolAsWideAsAPixelIsLoweredAndRaisedOnceForEachRun(LineRunner.EnumQualityMode quality)
    {
        // A tool tip of 1 leaves room for one pass a run only.
        ExampleScene scene = Run("rectangle.png", quality, LineRunner.EnumPathingMode.VerticalAndHorizontal, 1f);

        string[] gcode = File.ReadAllLines(gcodeFile);
        int runs = scene.TheLineRunner.TheLines.Count;
        Assert.Equal(runs, gcode.Count(line => line == "G1 Z-0.5"));
        Assert.Equal(runs, gcode.Count(line => line == "G1Z5"));
        // The last raise sits just before M05 and M02, so the program ends with the tool up.
        Assert.Equal("G1Z5", gcode[gcode.Length - 3]);
    }

    [Theory]
    [InlineData(LineRunner.EnumPathingMode.Diagonal, 1)]
    [InlineData(LineRunner.EnumPathingMode.CornerToCorner, 1)]
    [InlineData(LineRunner.EnumPathingMode.VerticalAndHorizontal, 3)]
    public void PathingModeDecidesWhetherADiagonalStrokeIsOneRun(LineRunner.EnumPathingMode pathing, int runs)
    {
        // stroke_down_right.png, 3 x 3: (0, 2), (1, 1) and (2, 0) dark, running down to the right.
        ExampleScene scene = Run("stroke_down_right.png", LineRunner.EnumQualityMode.LongestLines, pathing);

        List<Xline> lines = scene.TheLineRunner.TheLines;
        // Diagonal and CornerToCorner give one run from (2, 0, 0) to (0, 0, 2);
        // VerticalAndHorizontal gives each pixel a run of its own, start equal to end.
        Assert.Equal(runs, lines.Count);
        if (runs == 1)
        {
            Assert.Equal((new Vector3(2f, 0f, 0f), new Vector3(0f, 0f, 2f)), Ends(lines)[0]);
        }
        else
        {
            Assert.All(lines, line => Assert.Equal(line.StartPoint, line.EndPoint));
        }
        Assert.Equal(runs, File.ReadAllLines(gcodeFile).Count(line => line == "G1 Z-0.5"));
    }

    [Fact]
    public void InsidesFirstTracesNothingAndWritesNoFile()
    {
        // GetTempFileName has already created the file, so it is removed first for the File.Exists
        // check to show anything.
        File.Delete(gcodeFile);

        ExampleScene scene = Run("rectangle.png", LineRunner.EnumQualityMode.InsidesFirst, LineRunner.EnumPathingMode.Diagonal);

        Assert.Empty(scene.TheLineRunner.TheLines);
        Assert.False(File.Exists(gcodeFile));
    }

    [Fact]
    public void ASecondRunReplacesTheFirst()
    {
        ExampleScene scene = Run("rectangle.png", LineRunner.EnumQualityMode.LongestLines, LineRunner.EnumPathingMode.Diagonal);
        string firstFile = File.ReadAllText(gcodeFile);
        List<Xline> firstLines = scene.TheLineRunner.TheLines.Concat(scene.TheLineRunner.TheSubLines).ToList();
        Transform[] firstMarkers = Enumerable.Range(0, scene.LineParent.childCount).Select(scene.LineParent.GetChild).ToArray();

        scene.TheLineRunner.StartLineRunner(gcodeFile, 1f, 0.1f, 10000, 300, 5f, 0.5f, 1f, LineRunner.EnumQualityMode.LongestLines, LineRunner.EnumPathingMode.Diagonal);

        // The same picture and settings give the same file again.
        Assert.Equal(firstFile, File.ReadAllText(gcodeFile));
        Assert.Empty(scene.TheLineRunner.TheLines.Concat(scene.TheLineRunner.TheSubLines).Intersect(firstLines));
        Assert.All(firstMarkers, marker => Assert.True(marker.gameObject.destroyed));
        // Destroy in the stub only flags the old markers, which stay under LineParent, so the
        // count is the old ones plus as many new.
        Assert.Equal(firstMarkers.Length * 2, scene.LineParent.childCount);
    }

    [Fact]
    public void RunLineWalksWhileANeighbourFollowsAndColoursEachCube()
    {
        // rectangle.png: the bottom row of the rectangle runs from (1, 0, 1) to (4, 0, 1).
        ExampleScene scene = Run("rectangle.png", LineRunner.EnumQualityMode.InsidesFirst, LineRunner.EnumPathingMode.Diagonal);
        // The InsidesFirst run leaves a loaded picture with no lines; cubes load bottom row first,
        // so cube 0 is (1, 0, 1).
        PixelCube start = scene.TheBitmap.AllPixelCubes[0];
        Color colour = new Color(0.3f, 0f, 0f, 1f);

        List<PixelCube> run = scene.TheLineRunner.RunLine(start, new Vector3(1f, 0f, 0f), colour);

        Assert.Equal(new[] { 1f, 2f, 3f, 4f }, run.Select(cube => cube.transform.position.x));
        Assert.All(run, cube => Assert.Equal(1f, cube.transform.position.z));
        // Assert.Equal on Color compares the four fields exactly.
        Assert.All(run, cube => Assert.Equal(colour, cube.MyMaterial.material.color));
        // A direction that is in no slot ends the walk on the first cube.
        Assert.Equal(new[] { start }, scene.TheLineRunner.RunLine(start, Vector3.up, colour));
    }

    [Fact]
    public void ExportToGcodeCutsBetweenTerminatorPairsWithPlainDecimalsInAnyCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German formatting uses a decimal comma, so the expected lines check that ExportToGcode
        // ignores the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            List<Xline> lines = new List<Xline>
            {
                // A coordinate that float rounding leaves just off zero is written as 0, not as an exponent.
                new Xline { StartPoint = new Vector3(0.5f, 0f, 2.9802322E-08f), EndPoint = new Vector3(1f, 0f, 0f), IsLineTerminator = true },
                new Xline { StartPoint = new Vector3(1f, 0f, 0f), EndPoint = new Vector3(1f, 0f, 1.5f) },
                new Xline { StartPoint = new Vector3(1f, 0f, 1.5f), EndPoint = new Vector3(0f, 0f, 1.5f), IsLineTerminator = true },
                new Xline { StartPoint = new Vector3(7f, 0f, 7f), EndPoint = new Vector3(8f, 0f, 8f) },
            };

            new ExampleScene().TheLineRunner.ExportToGcode(gcodeFile, lines, 12000, 250, 2.5f, 0.25f, 1f);

            // Trace: the first terminator opens a run with a rapid G0 to its start, the lowering
            // to -0.25 and a cut over it; the plain line after it adds its two points; the second
            // terminator adds its points and raises to 2.5; the last line, with no terminator
            // after it, writes nothing. The start's z of 2.98e-8 comes out as Y0.
            Assert.Equal(new[]
            {
                "G90", "G1 Z3 F250", "M03 S12000",
                "G0 X0.5 Y0", "G1 Z-0.25", "G1 X0.5 Y0", "G1 X1 Y0",
                "G1 X1 Y0", "G1 X1 Y1.5",
                "G1 X1 Y1.5", "G1 X0 Y1.5", "G1Z2.5",
                "M05", "M02",
            }, File.ReadAllLines(gcodeFile));
        }
        finally
        {
            // Restores the thread's culture so later tests on it format as before.
            CultureInfo.CurrentCulture = culture;
        }
    }
}

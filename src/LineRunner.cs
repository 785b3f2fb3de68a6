/*
 * Turns the bitmap's pixel cubes into straight runs and writes them out as a G-code file.
 * StartLineRunner clears earlier results and picks the search directions for the pathing mode. It
 * then stores on every cube the enabled direction slot with the greatest neighbour count, and
 * starts the tracing coroutine chosen by the quality mode. Tracing walks runs with RunLine,
 * removes walked cubes from a working copy of AllPixelCubes and records each run in TheLines. Each
 * traced line then gets a start and an end marker, and the sub-lines left in the start marker's
 * CornersLogic are gathered in TheSubLines, drawn by TheXLineShower and passed to ExportToGcode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using Ookii.Dialogs;

/// <summary>
/// A MonoBehaviour whose tracing runs through StartCoroutine, so it needs an active GameObject for
/// the coroutines to start.
/// </summary>
public class LineRunner : MonoBehaviour
{
    /// <summary>
    /// One Xline per traced pixel run, from its first to its last cube; RunLeastLifts also adds the
    /// connectors from its search back. Each entry later gets its own pair of markers.
    /// </summary>
    public List<Xline> TheLines = new List<Xline>();
    /// <summary>
    /// Sub-lines collected from every start marker's CornersLogic, in the order the lines were
    /// traced; this list, not TheLines, is what gets drawn and exported.
    /// </summary>
    public List<Xline> TheSubLines = new List<Xline>();
    /// <summary>
    /// Source of AllPixelCubes. StartLineRunner indexes each cube's neighboursInDirectionCount up
    /// to slot 7, so every cube needs at least eight entries there before a trace starts.
    /// </summary>
    public BitMapLoader TheBitmap;
    /// <summary>
    /// Set to 0 by ClearAll and to 1 at the start of StartLineRunner.
    /// </summary>
    public int currentPhase = 0;
    /// <summary>
    /// Parent of the start markers; end markers are children of their start marker, so destroying
    /// this parent's children removes both.
    /// </summary>
    public Transform LineParent;

    /// <summary>
    /// Chooses which tracing coroutine StartLineRunner starts.
    /// </summary>
    public enum EnumQualityMode { LeastLifts,LongestLines,InsidesFirst}
    /// <summary>
    /// Chooses which of the eight direction slots are enabled; a disabled slot holds Vector3.zero,
    /// so the slot indices stay aligned with each cube's per-slot neighbour tables.
    /// </summary>
    public enum EnumPathingMode { VerticalAndHorizontal,Diagonal,CornerToCorner}

    /// <summary>
    /// Instantiated at each traced line's start; it needs DebugLine and CornersLogic components,
    /// because both are fetched with GetComponent and used without a null check.
    /// </summary>
    public GameObject PrefStartObject;
    /// <summary>
    /// Instantiated at each traced line's end as a child of the start marker; it needs a
    /// CornersLogic, which is passed to ConnectCorners.
    /// </summary>
    public GameObject PrefEndObject;
    /// <summary>
    /// Cleared and redrawn with TheSubLines at the end of every trace.
    /// </summary>
    public XLineShower TheXLineShower;

    // G-code coordinates: up to six decimals and never an exponent.
    private const string CoordinateFormat = "0.######";


    void Start()
    {

    }

  void Update()
    {

    }

    public void ClearAll()
    {
        currentPhase = 0;
        // Unity defers destruction, and here it is also delayed by one second, so childCount does
        // not shrink while this loop runs and indexing by i reaches every child.
        for (int i = 0; i < LineParent.childCount; i++)
        {
            Destroy(LineParent.GetChild(i).gameObject, 1f);
        }
             TheLines.Clear();
              TheSubLines.Clear();
      
    }

    public void StartLineRunner(string fileName,float accuracy,float toolTipSize, int SpindleSpeed, int FeedRate, float SafeZPos, float layerHeight, float depth, EnumQualityMode qualityMode, EnumPathingMode pathingMode)
    {
        ClearAll();
        currentPhase = 1;
        // Default set: four axis steps, then four diagonal steps with 0.5 components. Slot f here
        // is matched to slot f of each cube's neighboursInDirectionCount and
        // neighboursInDirection, so the order has to agree with those tables.
        List<Vector3> searchDirections = new List<Vector3>();
        searchDirections.Add(new Vector3(1f, 0f, 0f));
        searchDirections.Add(new Vector3(-1f, 0f, 0f));
        searchDirections.Add(new Vector3(0f, 0f, 1f));
        searchDirections.Add(new Vector3(0f, 0f, -1f));

        searchDirections.Add(new Vector3(0.5f, 0f, 0.5f));
        searchDirections.Add(new Vector3(-0.5f, 0f, 0.5f));
        searchDirections.Add(new Vector3(0.5f, 0f, -0.5f));
        searchDirections.Add(new Vector3(-0.5f, 0f, -0.5f));

        // Every named mode replaces the default list, which therefore stays only for a pathingMode
        // value outside the three named ones. CornerToCorner zeroes the axis slots,
        // VerticalAndHorizontal zeroes the diagonal slots and Diagonal keeps all eight.
        switch (pathingMode)
        {
            case EnumPathingMode.CornerToCorner:
                searchDirections = new List<Vector3>();
                searchDirections.Add(Vector3.zero);
                searchDirections.Add(Vector3.zero);
                searchDirections.Add(Vector3.zero);
                searchDirections.Add(Vector3.zero);

                searchDirections.Add(new Vector3(0.5f, 0f, 0.5f));
                searchDirections.Add(new Vector3(-0.5f, 0f, 0.5f));
                searchDirections.Add(new Vector3(0.5f, 0f, -0.5f));
                searchDirections.Add(new Vector3(-0.5f, 0f, -0.5f));
                break;
            case EnumPathingMode.Diagonal:
                searchDirections = new List<Vector3>();
                searchDirections.Add(new Vector3(1f, 0f, 0f));
                searchDirections.Add(new Vector3(-1f, 0f, 0f));
                searchDirections.Add(new Vector3(0f, 0f, 1f));
                searchDirections.Add(new Vector3(0f, 0f, -1f));
                searchDirections.Add(new Vector3(0.5f, 0f, 0.5f));
                searchDirections.Add(new Vector3(-0.5f, 0f, 0.5f));
                searchDirections.Add(new Vector3(0.5f, 0f, -0.5f));
                searchDirections.Add(new Vector3(-0.5f, 0f, -0.5f));

                break;
            case EnumPathingMode.VerticalAndHorizontal:
                searchDirections = new List<Vector3>();
                searchDirections.Add(new Vector3(1f, 0f, 0f));
                searchDirections.Add(new Vector3(-1f, 0f, 0f));
                searchDirections.Add(new Vector3(0f, 0f, 1f));
                searchDirections.Add(new Vector3(0f, 0f, -1f));

                searchDirections.Add(Vector3.zero);
                searchDirections.Add(Vector3.zero);
                searchDirections.Add(Vector3.zero);
                searchDirections.Add(Vector3.zero);
                break;
        }

        // All cubes get the same list instance. Each cube then records the enabled slot with the
        // greatest count. Example in VerticalAndHorizontal with counts 3,0,5,1,2,0,0,0: the
        // diagonal slots are skipped, slot 0 wins with 3, then slot 2 replaces it with 5, giving
        // direction (0,0,1) and count 5. Because the test is strict, a tie keeps the earlier slot.
        for (int i = 0; i < TheBitmap.AllPixelCubes.Count; i++)
        {
            TheBitmap.AllPixelCubes[i].directionsList = searchDirections;

            // Reset so that a count from an earlier pathing mode cannot carry over; when every
            // enabled count is zero, the count stays 0 and BiggestNeighbourDirection is not
            // assigned here.
            TheBitmap.AllPixelCubes[i].BiggestNeighbourCount = 0;
            int f = 0;
            for (f = 0; f < searchDirections.Count; f++)
            {
                if (searchDirections[f] != Vector3.zero)
                {
                    if (TheBitmap.AllPixelCubes[i].neighboursInDirectionCount[f] > TheBitmap.AllPixelCubes[i].BiggestNeighbourCount)
                    {
                        TheBitmap.AllPixelCubes[i].BiggestNeighbourDirection = searchDirections[f];
                        TheBitmap.AllPixelCubes[i].BiggestNeighbourCount = TheBitmap.AllPixelCubes[i].neighboursInDirectionCount[f];
                    }
                }
            }
        }


        // Each coroutine yields only once, at its very end, so the whole trace, drawing and export
        // run inside StartCoroutine before this method goes on. InsidesFirst starts no coroutine.
        switch(qualityMode)
        {
            case EnumQualityMode.LeastLifts:
                StartCoroutine(RunLeastLifts(fileName, accuracy, toolTipSize, SpindleSpeed, FeedRate, SafeZPos, layerHeight, depth, qualityMode, pathingMode));
                break;
            case EnumQualityMode.LongestLines:
                StartCoroutine(RunLinesLongestFirst(fileName, accuracy, toolTipSize, SpindleSpeed, FeedRate, SafeZPos, layerHeight, depth, qualityMode, pathingMode));
                break;
            case EnumQualityMode.InsidesFirst:
                break;
        }
       
        print("XYZ");
    }

    /// <summary>
    /// Greedy tracing that tries to avoid tool lifts. After a dead end it first looks back along
    /// the run just traced for a pixel that still has an untraced neighbour. When none is found it
    /// starts again at the cube with the longest run left.
    /// </summary>
    private IEnumerator RunLeastLifts(string fileName, float accuracy, float toolTipSize, int SpindleSpeed, int FeedRate, float SafeZPos, float layerHeight, float depth, EnumQualityMode qualityMode, EnumPathingMode pathingMode)
    {
        print("RUN LINES");
        // Working copy that shrinks as cubes are traced, while AllPixelCubes itself stays whole.
        List<PixelCube> ListOfCubes = new List<PixelCube>();
        ListOfCubes.AddRange(TheBitmap.AllPixelCubes);
        // Each run raises red by 0.01, so runs are painted progressively redder; from the
        // hundredth run on, red is 1 or more.
        Color nextColour = Color.black;
        // Starts at the cube with the longest run in any enabled direction. With no cubes,
        // FirstOrDefault gives null and nothing is traced.
        PixelCube startPoint = ListOfCubes.OrderByDescending(x => x.BiggestNeighbourCount).FirstOrDefault();
        Vector3 lastDirection = startPoint != null ? startPoint.BiggestNeighbourDirection : Vector3.zero;

        // Cubes of the most recent run, which the search back walks after a dead end.
        List<PixelCube> FirstRunOfPixels = new List<PixelCube>();

        // Caps the loop at 50000 passes. A pass either traces one run or, after a search back that
        // found nothing, only picks a new start. Cubes still left when the cap is reached show up
        // in the Pixels left print.
        for (int q = 0; q < 50000; q++)
        {
            if (startPoint != null)
            {
                nextColour.r += 0.01f;
                print(q);

                //Find pixel in Direction
                List<PixelCube> aLine = RunLine(startPoint, lastDirection, nextColour);
                // RunLine always returns at least the start cube, so aLine[0] exists; a one-cube
                // run gives a zero-length line whose start and end are the same pixel.
                Xline theNewLine = new Xline();
                theNewLine.StartPoint = aLine[0].transform.position;
                theNewLine.EndPoint = aLine[0].transform.position;
                if (aLine.Count > 1)
                {
                    theNewLine.EndPoint = aLine[aLine.Count - 1].transform.position;
                }
                TheLines.Add(theNewLine);



                //remove Pixels that have been passed
                FirstRunOfPixels.Clear();
                int biggestCount;
                Vector3 biggestDirection;
                // RunLine does not check ListOfCubes, so a run can pass over cubes traced earlier;
                // removing those again does nothing.
                for (int h = 0; h < aLine.Count; h++)
                {
                    FirstRunOfPixels.Add(aLine[h]);
                    ListOfCubes.Remove(aLine[h]);
                }

                // The next run starts on the cube this run ended on, so that cube belongs to both
                // runs and consecutive lines join end to start.
                startPoint = aLine[aLine.Count - 1];
                biggestCount = 0;
                biggestDirection = Vector3.zero;
                // Picks the slot with the greatest positive count whose neighbour is still
                // untraced. A result of Vector3.zero, whether no slot qualified or a disabled slot
                // won, is treated as a dead end.
                for (int d = 0; d < startPoint.neighboursInDirectionCount.Count; d++)
                {
                    if ((startPoint.neighboursInDirectionCount[d] > biggestCount) && (ListOfCubes.Contains(startPoint.neighboursInDirection[d])))
                    {
                        biggestCount = startPoint.neighboursInDirectionCount[d];
                        biggestDirection = startPoint.directionsList[d];
                    }
                }
                lastDirection = biggestDirection;
                if (lastDirection == Vector3.zero)//dead end
                {
                    print("Find closest");
                    bool gotLine = false;
                    // Searches from the run's last cube back toward its first and takes the first
                    // cube that has an untraced neighbour. Example: run A,B,C,D ends at D and only
                    // B has an untraced neighbour X; a connector from D to B is added and the next
                    // run starts at X. If D itself qualifies, the connector has zero length.
                    for (int w = FirstRunOfPixels.Count - 1; w >= 0; w--)
                    {
                        for (int ww = 0; ww < FirstRunOfPixels[w].NeighbourPixelCubes.Count; ww++)
                        {
                            if (ListOfCubes.Contains(FirstRunOfPixels[w].NeighbourPixelCubes[ww]))
                            {
                                Xline aNewLine = new Xline();
                                // The connector ends at the run cube that has the untraced
                                // neighbour, not at the neighbour itself.
                                aNewLine.StartPoint = theNewLine.EndPoint;
                                aNewLine.EndPoint = FirstRunOfPixels[w].transform.position;
                                TheLines.Add(aNewLine);
                                startPoint = FirstRunOfPixels[w].NeighbourPixelCubes[ww];
                                gotLine = true;
                            }
                            if (gotLine)
                            {
                                break;
                            }
                        }
                        if (gotLine)
                        {
                            break;
                        }
                    }
                    // Clearing startPoint makes the next pass restart at the best remaining cube,
                    // or ends the loop below if no cubes are left.
                    if (!gotLine)
                    {
                        startPoint = null;
                        print("None Found");
                    }
                }

                // Recomputes the direction for the new start with the same untraced-neighbour rule
                // as above.
                if (startPoint != null)
                {
                    biggestCount = 0;
                    biggestDirection = Vector3.zero;
                    for (int d = 0; d < startPoint.neighboursInDirectionCount.Count; d++)
                    {
                        if ((startPoint.neighboursInDirectionCount[d] > biggestCount) && (ListOfCubes.Contains(startPoint.neighboursInDirection[d])))
                        {
                            biggestCount = startPoint.neighboursInDirectionCount[d];
                            biggestDirection = startPoint.directionsList[d];
                        }
                    }
                    lastDirection = biggestDirection;
                }
                else if (ListOfCubes.Count == 0)
                {
                    break;
                }
            }
            else
            {
                // Reached when the search back found nothing while cubes are left, or when there
                // were no cubes at all: starts again at the cube with the longest run left.
                startPoint = ListOfCubes.OrderByDescending(x => x.BiggestNeighbourCount).FirstOrDefault();
                lastDirection = startPoint != null ? startPoint.BiggestNeighbourDirection : Vector3.zero;
            }
        }

        // f is 1 minus the tool tip size; with toolTipSize 0.2, f is 0.8 and the sideways offset
        // below is 0.8 - 0.1 = 0.7 units.
        float f = 1f - toolTipSize;
        float res = f / toolTipSize;
        for (int i = 0; i < TheLines.Count; i++)
        {
            // Each traced line gets a start marker under LineParent and an end marker parented to
            // it, placed in world space at the line's two points.
            GameObject ditto = Instantiate(PrefStartObject, LineParent);
            ditto.transform.position = TheLines[i].StartPoint;

            GameObject dittoEnd = Instantiate(PrefEndObject, ditto.transform);
            dittoEnd.transform.position = TheLines[i].EndPoint;


            ditto.GetComponent<DebugLine>().Target = dittoEnd.transform;
            Vector3 v1 = dittoEnd.transform.position;
            Vector3 v2 = ditto.transform.position;
            // Crossing the line's direction with up gives its horizontal normal; a line along +x
            // gives (0,0,1). A zero-length line normalizes to Vector3.zero, so its offset is zero
            // too.
            Vector3 perpendicular = Vector3.Cross(v1 - v2, Vector3.up).normalized;
            Vector3 correctedPosStart = TheLines[i].StartPoint;
            correctedPosStart -= perpendicular * 1f * (f - toolTipSize / 2f);
            Vector3 correctedPosEnd = TheLines[i].EndPoint;
            correctedPosEnd -= perpendicular * 1f * (f - toolTipSize / 2f);

            // Whatever sub-lines the start marker's TheSubLines holds after ConnectCorners are
            // collected below for this traced line.
            CornersLogic cl1 = ditto.GetComponent<CornersLogic>();
            CornersLogic cl2 = dittoEnd.GetComponent<CornersLogic>();
            cl1.ConnectCorners(cl2, toolTipSize, accuracy, pathingMode);
            if (cl1.TheSubLines.Count > 0)
            {
                print("ADD LINES " +  cl1.TheSubLines.Count.ToString());
                // The first and last sub-lines of each traced line are flagged. ExportToGcode uses
                // these flags to lower the tool at a line's start and raise it at its end, so a lone
                // sub-line gets a zero-length one at its end to raise the tool there.
                if (cl1.TheSubLines.Count == 1)
                {
                    Xline closingLine = new Xline();
                    closingLine.StartPoint = cl1.TheSubLines[0].EndPoint;
                    closingLine.EndPoint = cl1.TheSubLines[0].EndPoint;
                    cl1.TheSubLines.Add(closingLine);
                }
                cl1.TheSubLines[0].IsLineTerminator = true;
                cl1.TheSubLines[cl1.TheSubLines.Count - 1].IsLineTerminator = true;
                TheSubLines.AddRange(cl1.TheSubLines);
            }

        }
        // Drawing and export run only after every line has been processed, so the output follows
        // the traced order.
        TheXLineShower.ClearAll();
        TheXLineShower.DrawLines(TheSubLines);
        print("Pixels left:" + ListOfCubes.Count.ToString());
        // The file is written before the coroutine's only yield, in the same frame as the trace.
        ExportToGcode(fileName,TheSubLines, SpindleSpeed, FeedRate, SafeZPos, layerHeight, depth);
        yield return new WaitForSeconds(0.0005f);

    }


    /// <summary>
    /// Greedy tracing without a search back: after each dead end it restarts at the untraced cube
    /// with the greatest BiggestNeighbourCount. Those counts were fixed in StartLineRunner and
    /// still include cubes that have since been traced.
    /// </summary>
    private IEnumerator RunLinesLongestFirst(string fileName, float accuracy, float toolTipSize, int SpindleSpeed, int FeedRate, float SafeZPos, float layerHeight, float depth, EnumQualityMode qualityMode, EnumPathingMode pathingMode)
    {
        print("RUN LINES");
        List<PixelCube> ListOfCubes = new List<PixelCube>();
        ListOfCubes.AddRange(TheBitmap.AllPixelCubes);
        Color nextColour = Color.black;
        // With no cubes this is null, nothing is traced, and the export writes only the header and
        // footer lines.
        PixelCube startPoint = ListOfCubes.OrderByDescending(x => x.BiggestNeighbourCount).FirstOrDefault();
        Vector3 lastDirection = startPoint != null ? startPoint.BiggestNeighbourDirection : Vector3.zero;

        // This loop has no branch for a null start; it leaves through the break below once no cube
        // is left.
        for (int q = 0; q < 50000; q++)
        {
            if (startPoint != null)
            {
                nextColour.r += 0.01f;
                print(q);

                //Find pixel in Direction
                List<PixelCube> aLine = RunLine(startPoint, lastDirection, nextColour);
                Xline theNewLine = new Xline();
                theNewLine.StartPoint = aLine[0].transform.position;
                theNewLine.EndPoint = aLine[0].transform.position;
                if (aLine.Count > 1)
                {
                    theNewLine.EndPoint = aLine[aLine.Count - 1].transform.position;
                }
                TheLines.Add(theNewLine);
           
                //remove Pixels that have been passed
                int biggestCount;
                Vector3 biggestDirection;
                for  (int h = 0; h < aLine.Count;h++)
                {
                    // Cubes of this run leave the working copy; cubes that RunLine crossed but
                    // that were already removed stay out.
                    ListOfCubes.Remove(aLine[h]);
                }

                // As in RunLeastLifts, the next run starts on this run's last cube, so consecutive
                // lines share that point.
                startPoint = aLine[aLine.Count - 1];
                biggestCount = 0;
                biggestDirection = Vector3.zero;
                for (int d = 0; d < startPoint.neighboursInDirectionCount.Count; d++)
                {
                    if ((startPoint.neighboursInDirectionCount[d] > biggestCount) && (ListOfCubes.Contains(startPoint.neighboursInDirection[d])))
                    {
                        biggestCount = startPoint.neighboursInDirectionCount[d];
                        biggestDirection = startPoint.directionsList[d];
                    }
                }
                lastDirection = biggestDirection;
                // Dead end: jump to the remaining cube with the greatest stored count; null once
                // every cube is traced, which ends the loop below.
                if (lastDirection == Vector3.zero)//dead end
                {
                    startPoint = ListOfCubes.OrderByDescending(x => x.BiggestNeighbourCount).FirstOrDefault();
                }
                else
                {
                    if (startPoint != null)
                    {
                        Xline aNewLine = new Xline();
                        aNewLine.StartPoint = theNewLine.EndPoint;
                        aNewLine.EndPoint = startPoint.transform.position;
                        if (aLine.Count > 1)
                        {
                            theNewLine.EndPoint = aLine[aLine.Count - 1].transform.position;
                        }
                    }
                }

                // The direction for the next run comes from the untraced-neighbour rule, not from
                // the stored BiggestNeighbourDirection.
                if (startPoint != null)
                {
                    biggestCount = 0;
                    biggestDirection = Vector3.zero;
                    for (int d = 0; d < startPoint.neighboursInDirectionCount.Count; d++)
                    {
                        if ((startPoint.neighboursInDirectionCount[d] > biggestCount) && (ListOfCubes.Contains(startPoint.neighboursInDirection[d])))
                        {
                            biggestCount = startPoint.neighboursInDirectionCount[d];
                            biggestDirection = startPoint.directionsList[d];
                        }
                    }
                    lastDirection = biggestDirection;
                }
                else
                {
                    break;
                }
            }
        }

        float f = 1f - toolTipSize;
        float res = f / toolTipSize;
        // Same marker, sub-line and terminator handling as in RunLeastLifts, with the chosen
        // pathingMode passed on to ConnectCorners.
        for (int i = 0; i < TheLines.Count; i++)
        {
            GameObject ditto = Instantiate(PrefStartObject, LineParent);
            ditto.transform.position = TheLines[i].StartPoint;

            GameObject dittoEnd = Instantiate(PrefEndObject, ditto.transform);
            dittoEnd.transform.position = TheLines[i].EndPoint;


            ditto.GetComponent<DebugLine>().Target = dittoEnd.transform;
            Vector3 v1 = dittoEnd.transform.position;
            Vector3 v2 = ditto.transform.position;
            Vector3 perpendicular = Vector3.Cross(v1 - v2, Vector3.up).normalized;
            Vector3 correctedPosStart = TheLines[i].StartPoint;
            correctedPosStart -= perpendicular * 1f * (f - toolTipSize / 2f);
            Vector3 correctedPosEnd = TheLines[i].EndPoint;
            correctedPosEnd -= perpendicular * 1f * (f - toolTipSize / 2f);

            CornersLogic cl1 = ditto.GetComponent<CornersLogic>();
            CornersLogic cl2 = dittoEnd.GetComponent<CornersLogic>();
            cl1.ConnectCorners(cl2, toolTipSize, accuracy,pathingMode);
            if (cl1.TheSubLines.Count > 0)
            {
                print("ADD LINES " + cl1.TheSubLines.Count.ToString());
                // A lone sub-line gets a zero-length closer, so its first and last entries differ
                // and both can carry the terminator flag.
                if (cl1.TheSubLines.Count == 1)
                {
                    Xline closingLine = new Xline();
                    closingLine.StartPoint = cl1.TheSubLines[0].EndPoint;
                    closingLine.EndPoint = cl1.TheSubLines[0].EndPoint;
                    cl1.TheSubLines.Add(closingLine);
                }
                cl1.TheSubLines[0].IsLineTerminator = true;
                cl1.TheSubLines[cl1.TheSubLines.Count - 1].IsLineTerminator = true;
                TheSubLines.AddRange(cl1.TheSubLines);
            }

        }
        TheXLineShower.ClearAll();
        TheXLineShower.DrawLines(TheSubLines);
        print("Pixels left:" + ListOfCubes.Count.ToString());
        // Exported in the same frame as the trace, before the single yield.
        ExportToGcode(fileName, TheSubLines, SpindleSpeed, FeedRate, SafeZPos, layerHeight, depth);
        yield return new WaitForSeconds(0.0005f);

    }


    /// <summary>
    /// Same tracing as RunLinesLongestFirst; it differs only in passing VerticalAndHorizontal to
    /// ConnectCorners whatever pathingMode is.
    /// </summary>
    private IEnumerator RunLinesOld(string fileName,float accuracy, float toolTipSize,  int SpindleSpeed, int FeedRate, float SafeZPos, float layerHeight, float depth, EnumQualityMode qualityMode, EnumPathingMode pathingMode)
    {
        print("RUN LINES");
        List<PixelCube> ListOfCubes = new List<PixelCube>();
        ListOfCubes.AddRange(TheBitmap.AllPixelCubes);
        Color nextColour = Color.black;
        PixelCube startPoint = ListOfCubes.OrderByDescending(x => x.BiggestNeighbourCount).FirstOrDefault();
        Vector3 lastDirection = startPoint != null ? startPoint.BiggestNeighbourDirection : Vector3.zero;

        for (int q = 0; q < 50000; q++)
        {
            if (startPoint != null)
            {
                nextColour.r += 0.01f;
                print(q);

                //Find pixel in Direction
                List<PixelCube> aLine = RunLine(startPoint, lastDirection, nextColour);
                Xline theNewLine = new Xline();
                theNewLine.StartPoint = aLine[0].transform.position;
                theNewLine.EndPoint = aLine[0].transform.position;
                if (aLine.Count > 1)
                {
                    theNewLine.EndPoint = aLine[aLine.Count - 1].transform.position;
                }
                TheLines.Add(theNewLine);
           
                //remove Pixels that have been passed
                int biggestCount;
                Vector3 biggestDirection;
                for  (int h = 0; h < aLine.Count;h++)
                {
                    ListOfCubes.Remove(aLine[h]);
                }

                startPoint = aLine[aLine.Count - 1];
                biggestCount = 0;
                biggestDirection = Vector3.zero;
                for (int d = 0; d < startPoint.neighboursInDirectionCount.Count; d++)
                {
                    if ((startPoint.neighboursInDirectionCount[d] > biggestCount) && (ListOfCubes.Contains(startPoint.neighboursInDirection[d])))
                    {
                        biggestCount = startPoint.neighboursInDirectionCount[d];
                        biggestDirection = startPoint.directionsList[d];
                    }
                }
                lastDirection = biggestDirection;
                if (lastDirection == Vector3.zero)//dead end
                {
                    startPoint = ListOfCubes.OrderByDescending(x => x.BiggestNeighbourCount).FirstOrDefault();
                }
                else
                {
                    if (startPoint != null)
                    {
                        Xline aNewLine = new Xline();
                        aNewLine.StartPoint = theNewLine.EndPoint;
                        aNewLine.EndPoint = startPoint.transform.position;
                        if (aLine.Count > 1)
                        {
                            theNewLine.EndPoint = aLine[aLine.Count - 1].transform.position;
                        }
                    }
                }

                if (startPoint != null)
                {
                    biggestCount = 0;
                    biggestDirection = Vector3.zero;
                    for (int d = 0; d < startPoint.neighboursInDirectionCount.Count; d++)
                    {
                        if ((startPoint.neighboursInDirectionCount[d] > biggestCount) && (ListOfCubes.Contains(startPoint.neighboursInDirection[d])))
                        {
                            biggestCount = startPoint.neighboursInDirectionCount[d];
                            biggestDirection = startPoint.directionsList[d];
                        }
                    }
                    lastDirection = biggestDirection;
                }
                else
                {
                    break;
                }
            }
        }

        float f = 1f - toolTipSize;
        float res = f / toolTipSize;
        for (int i = 0; i < TheLines.Count; i++)
        {
            GameObject ditto = Instantiate(PrefStartObject, LineParent);
            ditto.transform.position = TheLines[i].StartPoint;

            GameObject dittoEnd = Instantiate(PrefEndObject, ditto.transform);
            dittoEnd.transform.position = TheLines[i].EndPoint;


            ditto.GetComponent<DebugLine>().Target = dittoEnd.transform;
            Vector3 v1 = dittoEnd.transform.position;
            Vector3 v2 = ditto.transform.position;
            Vector3 perpendicular = Vector3.Cross(v1 - v2, Vector3.up).normalized;
            Vector3 correctedPosStart = TheLines[i].StartPoint;
            correctedPosStart -= perpendicular * 1f * (f - toolTipSize / 2f);
            Vector3 correctedPosEnd = TheLines[i].EndPoint;
            correctedPosEnd -= perpendicular * 1f * (f - toolTipSize / 2f);

            CornersLogic cl1 = ditto.GetComponent<CornersLogic>();
            CornersLogic cl2 = dittoEnd.GetComponent<CornersLogic>();
            // Fixed pathing mode, independent of the pathingMode argument.
            cl1.ConnectCorners(cl2, toolTipSize, accuracy, EnumPathingMode.VerticalAndHorizontal);
            if (cl1.TheSubLines.Count > 0)
            {
                print("ADD LINES " +  cl1.TheSubLines.Count.ToString());
                if (cl1.TheSubLines.Count == 1)
                {
                    Xline closingLine = new Xline();
                    closingLine.StartPoint = cl1.TheSubLines[0].EndPoint;
                    closingLine.EndPoint = cl1.TheSubLines[0].EndPoint;
                    cl1.TheSubLines.Add(closingLine);
                }
                cl1.TheSubLines[0].IsLineTerminator = true;
                cl1.TheSubLines[cl1.TheSubLines.Count - 1].IsLineTerminator = true;
                TheSubLines.AddRange(cl1.TheSubLines);
            }

        }
        TheXLineShower.ClearAll();
        TheXLineShower.DrawLines(TheSubLines);
        print("Pixels left:" + ListOfCubes.Count.ToString());
        ExportToGcode(fileName, TheSubLines, SpindleSpeed, FeedRate, SafeZPos, layerHeight, depth);
        yield return new WaitForSeconds(0.0005f);

    }

    /// <summary>
    /// Orders lines greedily. Starting with the first line, it repeatedly takes the remaining line
    /// whose start or end lies nearest the previous line's end, and reverses that line when its end
    /// is the nearer point. An empty list throws at conLines[0].
    /// </summary>
    List<Xline> ConvertLinesToStartAndEnd(List<Xline> conLines)
    {
        List<Xline> ret = new List<Xline>();
        Vector3 lastPointEnd = Vector3.zero;
        // The first line keeps its place and its direction.
        Xline FirstOne = conLines[0];
        lastPointEnd = FirstOne.EndPoint;
        ret.Add(FirstOne);

        // Runs Count passes for Count - 1 remaining lines, so the last pass finds no candidate and
        // breaks.
        for (int i = 0;i < conLines.Count;i++)
        {
            // Contains compares references, since Xline does not override Equals; the same object
            // listed twice is taken once, while two objects with equal points are both kept.
            Xline closestStart = conLines.Where(x => !ret.Contains(x)).OrderBy(x => Vector3.Distance(x.StartPoint, lastPointEnd)).FirstOrDefault();
            Xline closestEnd = conLines.Where(x => !ret.Contains(x)).OrderBy(x => Vector3.Distance(x.EndPoint, lastPointEnd)).FirstOrDefault();

            if ((closestStart != null) && (closestEnd != null))
            {
                float DistStart = Vector3.Distance(closestStart.StartPoint, lastPointEnd);
                float DistEnd = Vector3.Distance(closestEnd.EndPoint , lastPointEnd);
                // A tie keeps the line's direction. Example: last end (0,0,0), line A from (5,0,0)
                // to (1,0,0), line B starting at (2,0,0). DistStart is 2 and DistEnd is 1, so A is
                // reversed to run from (1,0,0) to (5,0,0), and the next search measures from
                // (5,0,0).
                if (DistStart <= DistEnd)
                {               
                    FirstOne = closestStart;
                    lastPointEnd = FirstOne.EndPoint;
                    ret.Add(FirstOne);
                }
                if (DistStart > DistEnd)
                {             
                    FirstOne = closestEnd;
                    print("Inverting");
                    // The endpoints are swapped on the Xline object itself, so the caller's list
                    // also sees the reversed line.
                    Vector3 aVec = FirstOne.EndPoint;
                    FirstOne.EndPoint = FirstOne.StartPoint;
                    FirstOne.StartPoint = aVec;
                    lastPointEnd = FirstOne.EndPoint;
                    ret.Add(FirstOne);
                }
            }

            if ((closestStart != null) && (closestEnd == null))
            {
                float DistStart = Vector3.Distance(closestStart.StartPoint, lastPointEnd);
               
                FirstOne = closestStart;
                lastPointEnd = FirstOne.EndPoint;
                ret.Add(FirstOne);
             
            }
         
            if ((closestStart == null) && (closestEnd != null))
            {
                float DistStart = Vector3.Distance(closestStart.StartPoint, lastPointEnd);

                FirstOne = closestEnd;
                print("Inverting");
                Vector3 aVec = FirstOne.EndPoint;
                FirstOne.EndPoint = FirstOne.StartPoint;
                FirstOne.StartPoint = aVec;
                lastPointEnd = FirstOne.EndPoint;
                ret.Add(FirstOne);
            }

            if ((closestStart == null) && (closestEnd == null))
            {
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Walks from aCube along direction, each step following the linked neighbour in the slot whose
    /// directionsList entry equals direction. It paints every visited cube aColour and returns the
    /// cubes in walk order, start cube first.
    /// </summary>
    public List<PixelCube>  RunLine(PixelCube aCube,Vector3 direction,Color aColour)
    {
        // Step cap of 50000 cubes per run, which also ends a walk around a closed chain of links.
        int p = 50000;
        List<PixelCube> Ret = new List<PixelCube>();
        try
        {
            bool stop = false;
            PixelCube CurrentCube = aCube;
            while (!stop)
            {
                Ret.Add(CurrentCube);
                CurrentCube.MyMaterial.material.color = aColour;
                bool noSlotMatched = true;
                for (int i = 0; i < CurrentCube.directionsList.Count; i++)
                {
                    // Unity's Vector3 equality is approximate, so small float noise in the stored
                    // directions still matches.
                    if (CurrentCube.directionsList[i] == direction)
                    {
                        noSlotMatched = false;
                        // Steps on only if the slot's count is positive, a neighbour is linked and
                        // FindNeighboursDone is set; otherwise the current cube ends the run.
                        if ((CurrentCube.neighboursInDirectionCount[i] > 0) && (CurrentCube.neighboursInDirection[i] != null) && (CurrentCube.FindNeighboursDone == true))
                        {
                            CurrentCube = CurrentCube.neighboursInDirection[i];
                            break;
                        }
                        else
                        {
                            stop = true;
                            break;
                        }
                    }
                }
                p--;
                // When no slot matched the direction, the walk ends after the current cube.
                if ((p <= 0)||(noSlotMatched))
                {
                    stop = true;
                }
            }
        }
        catch (Exception)
        {
            // Any exception ends the walk; the start cube turns green and the cubes gathered so
            // far are still returned.
            print("Error");
            print(direction);
            aCube.MyMaterial.material.color =   Color.green;
        }
        return Ret;
    }

    /// <summary>
    /// Writes absolute-mode G-code. Image x maps to X and image z maps to Y, with mulFactor 1
    /// meaning no scaling. Coordinates take at most six decimals, never an exponent, and commas are
    /// replaced with dots so a comma-decimal locale still gives valid numbers.
    /// </summary>
    public void ExportToGcode(string fileName,List<Xline> expLines, int SpindleSpeed,int FeedRate,float SafeZPos,float layerHeight,float depth)
    {
        List<string> gcode = new List<string>();
        // Header: absolute coordinates, a move to Z 3 at FeedRate, then the spindle on at
        // SpindleSpeed.
        gcode.Add("G90");
        // True while the tool is down; each terminator toggles it, so terminators open and close
        // the cut of each traced line.
        bool PrintMode = false;
        gcode.Add("G1 Z3 F" + FeedRate.ToString());
        gcode.Add("M03 S" + SpindleSpeed.ToString());
        float mulFactor = 1f;
        // Example for sub-lines T1 a to b, N b to c, T2 c to c. T1 with the tool up gives G0 to a,
        // a plunge, then G1 a and G1 b. N gives G1 b and G1 c. T2 with the tool down gives G1 c
        // twice, then G1Z at SafeZPos.
        for (int i = 0;i < expLines.Count;i++)
        {
            if (expLines[i].IsLineTerminator)
            {
                print("Term");
                if (PrintMode)
                {
                    gcode.Add(("G1 X" + (expLines[i].StartPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].StartPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                    gcode.Add(("G1 X" + (expLines[i].EndPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].EndPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                    // SafeZPos and layerHeight use the default float format rather than
                    // CoordinateFormat, with any comma replaced.
                    gcode.Add("G1Z" + SafeZPos.ToString().Replace(",", "."));
                    PrintMode = false;
                }
                else
                {
                    gcode.Add(("G0 X" + (expLines[i].StartPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].StartPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                    // The minus sign is written here, so a positive layerHeight gives a plunge
                    // below zero; for example, 0.5 gives G1 Z-0.5.
                    gcode.Add("G1 Z-" + layerHeight.ToString().Replace(",", "."));
                    PrintMode = true;
                    gcode.Add(("G1 X" + (expLines[i].StartPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].StartPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                    gcode.Add(("G1 X" + (expLines[i].EndPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].EndPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                }
            }
            else
            {
                print("NonTerm");
                if (PrintMode)
                {
                    gcode.Add(("G1 X" + (expLines[i].StartPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].StartPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                    gcode.Add(("G1 X" + (expLines[i].EndPoint.x * mulFactor).ToString(CoordinateFormat) + " Y" + (expLines[i].EndPoint.z * mulFactor).ToString(CoordinateFormat)).Replace(",", "."));
                }
                else
                {
                    // A non-terminator reached with the tool up writes no G-code, only a log line.
                    print("ERORORORORORORORORO");
                }
            }
           
        }

        // Footer: spindle off, then end of program.
        gcode.Add("M05");
        gcode.Add("M02");

        print(Application.persistentDataPath);
        // A relative fileName resolves against the process's current directory, not
        // persistentDataPath; an existing file is replaced.
        System.IO.File.WriteAllLines(fileName, gcode);
    }
}

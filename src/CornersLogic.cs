/*
 * Builds straight segments from a square of four corner markers toward a neighbouring
 * CornersLogic, choosing one of nine layouts from the signs of the x and z offset between the two
 * objects. ConnectCorners is the entry point: it normalizes the offset and calls the single
 * matching Connect* method. That method retargets the four DebugLine corners, moves the corners it
 * uses inward by toolTipSize, and lays out evenly spaced segments that step by toolTipSize *
 * accuracy. Every segment is spawned as PrefDrawPoint copies parented to this transform, and each
 * AddLineBetweenPoints call also appends an Xline to TheSubLines, so that list grows with every
 * ConnectCorners call. FindClosestCornerTo and FindFurthestCornerTo are linear searches over
 * Corners.
 */
using System.Collections.Generic;
using UnityEngine;

public class CornersLogic : MonoBehaviour
{
    /// <summary>
    /// FindClosestCornerTo and FindFurthestCornerTo read this list in order; it must be assigned,
    /// and an empty list makes both of them return null.
    /// </summary>
    public List<Transform> Corners;


    /// <summary>
    /// Receives one Xline per AddLineBetweenPoints call, holding the world positions that were
    /// passed in. Nothing in this class clears it, so a second ConnectCorners adds to the lines of
    /// the first. Its Count also supplies the suffix of the draw-point names.
    /// </summary>
    public List<Xline> TheSubLines = new List<Xline>();

    /// <summary>
    /// The inward offsets used in every Connect* method fix the corner layout. LB and LT move +x,
    /// so L is the low-x side, while RB and RT move -x. LB and RB move +z, so B is the low-z side,
    /// while LT and RT move -z. Each Connect* method sets all four Targets: to a corner of the
    /// target, to a sibling corner (ConnectSelf), or to null.
    /// </summary>
    public DebugLine LB;
    public DebugLine RB;
    public DebugLine LT;
    public DebugLine RT;

    /// <summary>
    /// FOR DEBUGGING
    /// </summary>
    public GameObject PrefDrawPoint;

    private void AddXLine(Vector3 startPos, Vector3 endPos)
    {

    }

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// Scans every entry and returns the corner nearest to pt by straight-line distance. The
    /// starting best is 99999, so a corner 99999 or more units away is never chosen; if every
    /// corner is that far, or the list is empty, the result is null. The comparison is strict, so
    /// on a tie the earliest corner in list order wins.
    /// </summary>
    public Transform FindClosestCornerTo(Vector3 pt)
    {
        // Start value for the search: only distances below it can replace the null result.
        float closestDist = 99999f;
        Transform res = null;
        for (int ii = 0; ii < Corners.Count; ii++)
        {
            if (Vector3.Distance(pt, Corners[ii].position) < closestDist)
            {
                closestDist = Vector3.Distance(pt, Corners[ii].position);
                res = Corners[ii];
            }
        }
        return res;
    }
    /// <summary>
    /// Works like FindClosestCornerTo but keeps the largest distance. Because distances are never
    /// negative, the start value of -1 is beaten by the first corner, so a non-empty list always
    /// yields a corner and only an empty list yields null. The strict &gt; keeps the earliest of
    /// equally distant corners. The local named closestDist holds the largest distance found so
    /// far.
    /// </summary>
    public Transform FindFurthestCornerTo(Vector3 pt)
    {
        float closestDist = -1;
        Transform res = null;
        for (int ii = 0; ii < Corners.Count; ii++)
        {
            if (Vector3.Distance(pt, Corners[ii].position) > closestDist)
            {
                closestDist = Vector3.Distance(pt, Corners[ii].position);
                res = Corners[ii];
            }
        }
        return res;
    }

    /// <summary>
    /// Chooses a layout from where target sits relative to this object on the x–z plane. None of
    /// the tests read y, so a height difference alone changes nothing. toolTipSize and accuracy are
    /// passed unchanged to the chosen method. Example: this at (0,0,0) and target at (3,5,4) gives
    /// a direction of about (0.42,0.71,0.57); x &gt; 0 and z &gt; 0, so ConnectRightUp runs.
    /// </summary>
    public void ConnectCorners(CornersLogic target, float toolTipSize, float accuracy, LineRunner.EnumPathingMode pathMode)
    {
        Transform closestFromMeToTarget = this.FindClosestCornerTo(target.transform.position);
        Transform furthestFromMeToTarget = this.FindFurthestCornerTo(target.transform.position);
        Transform closestFromTargetToMe = target.FindClosestCornerTo(this.transform.position);
        Transform furthestFromTargetToMe = target.FindFurthestCornerTo(this.transform.position);

        // Normalizing keeps the signs, and only the signs are tested below. The axis-aligned cases
        // need an exact zero, so a target offset of (2,0,0.001) goes to ConnectRightUp, not
        // ConnectRight. Unity's Normalize sets a zero or near-zero vector to zero, so coinciding
        // positions reach ConnectSelf.
        Vector3 direction = (target.transform.position - this.transform.position);
        direction.Normalize();

        // Here We Calc Where it is. in One of the 8 Directions.
        if (direction.x > 0 && direction.z > 0)
        {
            // The nine tests cover each sign combination of x and z exactly once and cannot
            // overlap, so at most one branch runs and their order does not matter.
            ConnectRightUp(target, toolTipSize, accuracy);
        }
        if (direction.x < 0 && direction.z > 0)
        {
            ConnectLeftUp(target, toolTipSize, accuracy);
        }
        if (direction.x > 0 && direction.z < 0)
        {
            ConnectRightDown(target, toolTipSize, accuracy);
        }
        if (direction.x < 0 && direction.z < 0)
        {
            ConnectLeftDown(target, toolTipSize, accuracy);
        }

        // The axis-aligned cases (target exactly +x, -x, -z or +z) use the single-row, chained
        // layouts.
        if (direction.x > 0 && direction.z == 0)
        {
            ConnectRight(target, toolTipSize, accuracy);
        }
        if (direction.x < 0 && direction.z == 0)
        {
            ConnectLeft(target, toolTipSize, accuracy);
        }
        if (direction.x == 0 && direction.z < 0)
        {
            ConnectDown(target, toolTipSize, accuracy);
        }
        if (direction.x == 0 && direction.z > 0)
        {
            ConnectUp(target, toolTipSize, accuracy);
        }
        // Equal positions, or an offset too short to normalize, make the square connect to its own
        // corners.
        if (direction.x == 0 && direction.z == 0)
        {
            ConnectSelf(toolTipSize, accuracy);
        }
    }

    /// <summary>
    /// Handles a target at +x and +z. Own LB aims at the target's RT, RB at the target's RB and LT
    /// at the target's LT; RT is cleared. There are three groups: iy+1 segments from the moved-in
    /// RB to the target's moved-in RB, iy+1 segments from the moved-in LB to the target's moved-in
    /// RT, and one segment between the two moved-in LTs. No join segments are added. Example:
    /// toolTipSize 0.25 and accuracy 0.5 give iy 4, so 5+5+1 = 11 segments and 44 draw points.
    /// </summary>
    private void ConnectRightUp(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            LB.Target = target.RT.transform;
            RB.Target = target.RB.transform;
            LT.Target = target.LT.transform;
            RT.Target = null;

            // Moves the corner toolTipSize toward the square's interior on both x and z. With
            // toolTipSize 0.25 and RB at (1,0,0), this gives (0.75,0,0.25).
            Vector3 rbTarget = RB.transform.position;
            rbTarget.z += (toolTipSize);
            rbTarget.x -= (toolTipSize);

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 rbTargetEl = target.RB.transform.position;
            rbTargetEl.z += (toolTipSize);
            rbTargetEl.x -= (toolTipSize);

            Vector3 rtTargetEl = target.RT.transform.position;
            rtTargetEl.z -= (toolTipSize);
            rtTargetEl.x -= (toolTipSize);

            // Reads LT.Target, which the assignment at the top has just set to the target's LT, so
            // this line must stay after that assignment. The value equals the target's moved-in
            // LT.
            Vector3 ltTargetEL = LT.Target.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            // iy counts how many steps of toolTipSize*accuracy fit into 1 - 2*toolTipSize, that
            // is, a one-unit span minus the inward move at each end, truncated toward zero. The
            // loops run iy+1 times, so both ends are included. Example: 0.25 and 0.5 give
            // 0.5/0.125 = 4, with offsets 0, 0.125, … 0.5. With accuracy 0.3 the ratio is about
            // 6.67, which truncates to 6, so the last offset is 0.45. The formula needs
            // toolTipSize*accuracy to be nonzero.
            for (int iy = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy)), zz = 0; zz < iy + 1; zz++)
            {
                // The body does work only while zz is 0, so these iy+1 segments are made once,
                // before the first outer segment, rather than (iy+1)² times.
                for (int xx = 0; xx < iy + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // zz is 0 inside this branch, so the z term is zero and the start slides
                        // -x from the moved-in RB by xx steps.
                        Vector3 hDrawPointXPos = rbTarget + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                        // Each copy is parented to this transform and then placed by world
                        // position. The prefab must carry a DebugLine, because GetComponent is
                        // dereferenced right away.
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;

                        // The first term is scaled by 0f and adds nothing, so the end is the
                        // target's moved-in RB shifted +z by xx steps. Segment xx therefore joins
                        // a point on own bottom edge to a point on the target's right edge.
                        Vector3 drawPointEndingPosXEL = rbTargetEl + (new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * xx * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        // Pointing the start's DebugLine at the end shows this pair as a segment.
                        // AddLineBetweenPoints then spawns a second, separate pair for the same
                        // segment and records it.
                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;

                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);
                    }
                }

                // On each outer pass the start climbs +z from the moved-in LB by zz steps, and the
                // end moves -x from the target's moved-in RT by the same count.
                Vector3 hDrawPointZPos = lbTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                Vector3 drawPointEndingPos = rtTargetEl + (new Vector3(-1f, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);
            }

            // The 0f-scaled terms vanish, so this single segment runs directly from own moved-in
            // LT to the target's moved-in LT.
            Vector3 drawPointStartingPosXYL = ltTarget + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
            GameObject drPointStartingObjXYL = Instantiate(PrefDrawPoint, transform);
            drPointStartingObjXYL.transform.position = drawPointStartingPosXYL;

            Vector3 drawPointEndingPosXYL = ltTargetEL + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
            GameObject drPointEndingObjXYL = Instantiate(PrefDrawPoint, transform);
            drPointEndingObjXYL.transform.position = drawPointEndingPosXYL;

            drPointStartingObjXYL.GetComponent<DebugLine>().Target = drPointEndingObjXYL.transform;
            AddLineBetweenPoints(drPointStartingObjXYL.transform.position, drPointEndingObjXYL.transform.position);
        }
    }
    /// <summary>
    /// Target lies to the left (-x) and up (+z); the mirror of ConnectRightUp with own LT left
    /// unlinked.
    /// </summary>
    private void ConnectLeftUp(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            // Own LB aims at the target's LB, RB at the target's LT and RT at the target's RT.
            // There are three groups: iy+1 segments from the moved-in LB sliding +x to the
            // target's moved-in LB sliding +z, iy+1 segments from the moved-in RB sliding +z to
            // the target's moved-in LT sliding +x, and one segment between the two moved-in RTs.
            // As in ConnectRightUp, no join segments are made.
            LB.Target = target.LB.transform;
            RB.Target = target.LT.transform;
            LT.Target = null;
            RT.Target = target.RT.transform;

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            Vector3 rbTarget = RB.transform.position;
            rbTarget.z += (toolTipSize);
            rbTarget.x -= (toolTipSize);

            Vector3 rtTarget = RT.transform.position;
            rtTarget.z -= (toolTipSize);
            rtTarget.x -= (toolTipSize);

            Vector3 lbTargetEl = target.LB.transform.position;
            lbTargetEl.z += (toolTipSize);
            lbTargetEl.x += (toolTipSize);

            Vector3 ltTargetEL = target.LT.transform.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            Vector3 rtTargetEl = target.RT.transform.position;
            rtTargetEl.z -= (toolTipSize);
            rtTargetEl.x -= (toolTipSize);

            // The step count follows the same rule as in ConnectRightUp: a one-unit span minus
            // both inward moves, divided by toolTipSize*accuracy and truncated.
            for (int iy = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy)), zz = 0; zz < iy + 1; zz++)
            {
                for (int xx = 0; xx < iy + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // This runs only on the first outer pass, where zz is 0: the start moves
                        // +x from the moved-in LB and the end moves +z from the target's moved-in
                        // LB.
                        Vector3 hDrawPointXPos = lbTarget + (new Vector3(1f, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;

                        Vector3 drawPointEndingPosXEL = lbTargetEl + (new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * xx * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;

                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);
                    }
                }

                // The start climbs +z from the moved-in RB by zz steps, and the end below moves +x
                // from the target's moved-in LT by the same count.
                Vector3 hDrawPointZPos = rbTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                Vector3 drawPointEndingPos = ltTargetEL + (new Vector3(1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);
            }

            // The single closing segment links own moved-in RT to the target's moved-in RT.
            Vector3 drawPointStartingPosXYL = rtTarget + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
            GameObject drPointStartingObjXYL = Instantiate(PrefDrawPoint, transform);
            drPointStartingObjXYL.transform.position = drawPointStartingPosXYL;

            Vector3 drawPointEndingPosXYL = rtTargetEl + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
            GameObject drPointEndingObjXYL = Instantiate(PrefDrawPoint, transform);
            drPointEndingObjXYL.transform.position = drawPointEndingPosXYL;

            drPointStartingObjXYL.GetComponent<DebugLine>().Target = drPointEndingObjXYL.transform;
            AddLineBetweenPoints(drPointStartingObjXYL.transform.position, drPointEndingObjXYL.transform.position);
        }
    }
    /// <summary>
    /// Target lies to the right (+x) and down (-z); own RB is left unlinked.
    /// </summary>
    private void ConnectRightDown(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            // Own LB aims at the target's LB, LT at the target's RB and RT at the target's RT.
            LB.Target = target.LB.transform;
            RB.Target = null;
            LT.Target = target.RB.transform;
            RT.Target = target.RT.transform;

            Vector3 rtTarget = RT.transform.position;
            rtTarget.z -= (toolTipSize);
            rtTarget.x -= (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            // Reads RT.Target, which was set to the target's RT just above, so the order of these
            // lines matters. lbTargetEL below depends on LB.Target in the same way.
            Vector3 rtTargetEl = RT.Target.position;
            rtTargetEl.z -= (toolTipSize);
            rtTargetEl.x -= (toolTipSize);

            Vector3 rbTargetEL = target.RB.transform.position;
            rbTargetEL.z += (toolTipSize);
            rbTargetEL.x -= (toolTipSize);

            Vector3 lbTargetEL = LB.Target.position;
            lbTargetEL.z += (toolTipSize);
            lbTargetEL.x += (toolTipSize);

            for (int iy = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy)), zz = 0; zz < iy + 1; zz++)
            {
                for (int xx = 0; xx < iy + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // First row: the start slides -x from own moved-in RT, and the end slides
                        // -z from the target's moved-in RT, by xx steps each.
                        Vector3 hDrawPointXPos = rtTarget + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;

                        Vector3 drawPointEndingPosXEL = rtTargetEl + (new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, -1) * xx * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;

                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);
                    }
                }

                // The start moves down (-z) from own moved-in LT by zz steps, and the end moves -x
                // from the target's moved-in RB.
                Vector3 hDrawPointZPos = ltTarget + (new Vector3(0f, 0f, -1) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                Vector3 drawPointEndingPos = rbTargetEL + (new Vector3(-1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);
            }

            // The single closing segment links the two moved-in LB points.
            Vector3 drawPointStartingPosXYL = lbTarget + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
            GameObject drPointStartingObjXYL = Instantiate(PrefDrawPoint, transform);
            drPointStartingObjXYL.transform.position = drawPointStartingPosXYL;

            Vector3 drawPointEndingPosXYL = lbTargetEL + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
            GameObject drPointEndingObjXYL = Instantiate(PrefDrawPoint, transform);
            drPointEndingObjXYL.transform.position = drawPointEndingPosXYL;

            drPointStartingObjXYL.GetComponent<DebugLine>().Target = drPointEndingObjXYL.transform;
            AddLineBetweenPoints(drPointStartingObjXYL.transform.position, drPointEndingObjXYL.transform.position);
        }
    }
    /// <summary>
    /// Handles a target at -x and -z. LB is cleared, RB aims at the target's RB, LT at the target's
    /// LT and RT at the target's LB. Unlike the other diagonal methods, every segment after the
    /// first is joined to the one made just before it, so the pieces form one connected path.
    /// Example with i 4: 11 segments plus 10 join segments, giving 21 TheSubLines entries.
    /// </summary>
    private void ConnectLeftDown(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            LB.Target = null;
            RB.Target = target.RB.transform;
            LT.Target = target.LT.transform;
            RT.Target = target.LB.transform;

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 rtTarget = RT.transform.position;
            rtTarget.z -= (toolTipSize);
            rtTarget.x -= (toolTipSize);

            Vector3 rbTarget = RB.transform.position;
            rbTarget.z += (toolTipSize);
            rbTarget.x -= (toolTipSize);

            // Reads LT.Target, which the assignment above set to the target's LT, so it must
            // follow that assignment.
            Vector3 ltTargetEL = LT.Target.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            Vector3 lbTargetEL = target.LB.transform.position;
            lbTargetEL.z += (toolTipSize);
            lbTargetEL.x += (toolTipSize);

            Vector3 rbTargetEL = target.RB.transform.position;
            rbTargetEL.z += (toolTipSize);
            rbTargetEL.x -= (toolTipSize);

            {
                // The step count follows the same rule as in ConnectRightUp.
                int i = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy));
                // previousStart and previousEnd remember the previous segment's ends. joinEnds
                // alternates which end of the new segment gets joined to the previous one: the end
                // to the old end first, then the start to the old start, and so on, forming a
                // continuous zig-zag path.
                bool joinEnds = true;
                Transform previousStart = null;
                Transform previousEnd = null;
                for (int zz = 0; zz < i + 1; zz++)
                {
                    for (int xx = 0; xx < i + 1; xx++)
                    {
                        if (zz == 0)
                        {
                            // First row: the start moves +x from own moved-in LT, and the end
                            // moves -z from the target's moved-in LT.
                            Vector3 hDrawPointXPos = ltTarget + (new Vector3(1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                            GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                            drPointStartingObj.transform.position = hDrawPointXPos;

                            Vector3 drawPointEndingPosXEL = ltTargetEL + (new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, -1) * xx * toolTipSize * accuracy);
                            GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                            drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                            drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;
                            AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);

                            // The first segment has nothing to join, and the flag flips only after
                            // a join is made. For segments A, B, C, D: B's end links to A's end,
                            // C's start to B's start, and D's end to C's end. Each join line is
                            // drawn from the new point to the old one.
                            if (previousStart != null)
                            {
                                if (joinEnds)
                                {
                                    AddLineBetweenPoints(drPointEndingObj.transform.position, previousEnd.position);
                                }
                                else
                                {
                                    AddLineBetweenPoints(drPointStartingObj.transform.position, previousStart.position);
                                }

                                joinEnds = !joinEnds;
                            }

                            // These are updated after the join, so each new segment links only to
                            // its immediate predecessor.
                            previousStart = drPointStartingObj.transform;
                            previousEnd = drPointEndingObj.transform;
                        }

                    }

                    // The start moves -z from own moved-in RT by zz steps, and the end moves +x
                    // from the target's moved-in LB. The zz = 0 segment follows the last first-row
                    // segment in the chain.
                    Vector3 hDrawPointZPos = rtTarget + (new Vector3(0f, 0f, -1) * zz * toolTipSize * accuracy);
                    GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                    drPointObjw.transform.position = hDrawPointZPos;
                    Vector3 drawPointEndingPos = lbTargetEL + (new Vector3(1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                    GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                    drPointObj2.transform.position = drawPointEndingPos;

                    drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                    AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);

                    // The join state carries over from the first-row loop, so the chain continues
                    // into these segments without a break.
                    if (previousStart != null)
                    {
                        if (joinEnds)
                        {
                            AddLineBetweenPoints(drPointObj2.transform.position, previousEnd.position);
                        }
                        else
                        {
                            AddLineBetweenPoints(drPointObjw.transform.position, previousStart.position);
                        }

                        joinEnds = !joinEnds;
                    }

                    previousStart = drPointObjw.transform;
                    previousEnd = drPointObj2.transform;
                }

                // The closing segment from own moved-in RB to the target's moved-in RB becomes the
                // last link, joined to the final outer segment below.
                Vector3 drawPointStartingPosXYL = rbTarget + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
                GameObject drPointStartingObjXYL = Instantiate(PrefDrawPoint, transform);
                drPointStartingObjXYL.transform.position = drawPointStartingPosXYL;

                Vector3 drawPointEndingPosXYL = rbTargetEL + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
                GameObject drPointEndingObjXYL = Instantiate(PrefDrawPoint, transform);
                drPointEndingObjXYL.transform.position = drawPointEndingPosXYL;

                drPointStartingObjXYL.GetComponent<DebugLine>().Target = drPointEndingObjXYL.transform;
                AddLineBetweenPoints(drPointStartingObjXYL.transform.position, drPointEndingObjXYL.transform.position);

                if (previousStart != null)
                {
                    if (joinEnds)
                    {
                        AddLineBetweenPoints(drPointEndingObjXYL.transform.position, previousEnd.position);
                    }
                    else
                    {
                        AddLineBetweenPoints(drPointStartingObjXYL.transform.position, previousStart.position);
                    }

                    joinEnds = !joinEnds;
                }
            }
        }
    }
    /// <summary>
    /// Handles a target exactly +x. LB aims at the target's RB and LT at the target's RT; RB and RT
    /// are cleared. There is one row of i+1 segments from own moved-in LB to the target's moved-in
    /// RB, both sliding +z together, so every segment runs along x. Then one segment links own
    /// moved-in LT to the target's moved-in RT. All pieces are chained as in ConnectLeftDown; with
    /// i 4 that gives 6 segments and 5 joins.
    /// </summary>
    private void ConnectRight(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            LB.Target = target.RB.transform;
            RB.Target = null;
            LT.Target = target.RT.transform;
            RT.Target = null;

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 rtTarget = RT.transform.position;
            rtTarget.z -= (toolTipSize);
            rtTarget.x -= (toolTipSize);

            Vector3 rbTargetEl = target.RB.transform.position;
            rbTargetEl.z += (toolTipSize);
            rbTargetEl.x -= (toolTipSize);

            Vector3 rtTargetEL = target.RT.transform.position;
            rtTargetEL.z -= (toolTipSize);
            rtTargetEL.x -= (toolTipSize);

            Vector3 ltTargetEL = target.LT.transform.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            {
                int i = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy));
                bool joinEnds = true;
                Transform previousStart = null;
                Transform previousEnd = null;
                // zz stays 0, so the zz == 0 test always passes and every zz-scaled offset below
                // is zero. There is no outer loop here.
                int zz = 0;
                for (int xx = 0; xx < i + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // The 0f term vanishes, so the start is own moved-in LB shifted +z by xx
                        // steps.
                        Vector3 hDrawPointXPos = lbTarget + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * xx * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;

                        // The end gets the same +z shift from the target's moved-in RB, so this
                        // segment is parallel to x.
                        Vector3 drawPointEndingPosXEL = rbTargetEl + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * xx * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;
                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);

                        // The join follows the same alternation as in ConnectLeftDown, with the
                        // first segment left unjoined.
                        if (previousStart != null)
                        {
                            if (joinEnds)
                            {
                                AddLineBetweenPoints(drPointEndingObj.transform.position, previousEnd.position);
                            }
                            else
                            {
                                AddLineBetweenPoints(drPointStartingObj.transform.position, previousStart.position);
                            }

                            joinEnds = !joinEnds;
                        }

                        previousStart = drPointStartingObj.transform;
                        previousEnd = drPointEndingObj.transform;
                    }
                }

                // This runs once after the loop. With zz 0, the start is exactly own moved-in LT.
                Vector3 hDrawPointZPos = ltTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                // With zz 0, the end is exactly the target's moved-in RT, and the segment is
                // chained to the last row segment.
                Vector3 drawPointEndingPos = rtTargetEL + (new Vector3(-1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);

                if (previousStart != null)
                {
                    if (joinEnds)
                    {
                        AddLineBetweenPoints(drPointObj2.transform.position, previousEnd.position);
                    }
                    else
                    {
                        AddLineBetweenPoints(drPointObjw.transform.position, previousStart.position);
                    }

                    joinEnds = !joinEnds;
                }
            }
        }
    }
    /// <summary>
    /// Handles a target exactly -x. RB aims at the target's LB and RT at the target's LT; LB and LT
    /// are cleared. One chained row runs from own moved-in RB to the target's moved-in LB, both
    /// sliding +z, and then one segment links own moved-in RT to the target's moved-in LT.
    /// </summary>
    private void ConnectLeft(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            LB.Target = null;
            RB.Target = target.LB.transform;
            LT.Target = null;
            RT.Target = target.LT.transform;

            Vector3 rbTarget = RB.transform.position;
            rbTarget.z += (toolTipSize);
            rbTarget.x -= (toolTipSize);

            Vector3 rtTarget = RT.transform.position;
            rtTarget.z -= (toolTipSize);
            rtTarget.x -= (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 lbTargetEL = target.LB.transform.position;
            lbTargetEL.z += (toolTipSize);
            lbTargetEL.x += (toolTipSize);

            Vector3 ltTargetEL = target.LT.transform.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            Vector3 rtTargetEL = target.RT.transform.position;
            rtTargetEL.z -= (toolTipSize);
            rtTargetEL.x -= (toolTipSize);

            {
                int i = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy));
                bool joinEnds = true;
                Transform previousStart = null;
                Transform previousEnd = null;
                // zz stays 0, so the offsets scaled by zz below add nothing.
                int zz = 0;
                for (int xx = 0; xx < i + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // The start slides +z from own moved-in RB, and the end below slides +z
                        // from the target's moved-in LB by the same amount.
                        Vector3 hDrawPointXPos = rbTarget + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * xx * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;

                        Vector3 drawPointEndingPosXEL = lbTargetEL + (new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * xx * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;
                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);

                        if (previousStart != null)
                        {
                            if (joinEnds)
                            {
                                AddLineBetweenPoints(drPointEndingObj.transform.position, previousEnd.position);
                            }
                            else
                            {
                                AddLineBetweenPoints(drPointStartingObj.transform.position, previousStart.position);
                            }

                            joinEnds = !joinEnds;
                        }

                        previousStart = drPointStartingObj.transform;
                        previousEnd = drPointEndingObj.transform;
                    }
                }

                // This runs once; with zz 0 the start is own moved-in RT.
                Vector3 hDrawPointZPos = rtTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                // With zz 0, the end is exactly the target's moved-in LT.
                Vector3 drawPointEndingPos = ltTargetEL + (new Vector3(-1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);

                if (previousStart != null)
                {
                    if (joinEnds)
                    {
                        AddLineBetweenPoints(drPointObj2.transform.position, previousEnd.position);
                    }
                    else
                    {
                        AddLineBetweenPoints(drPointObjw.transform.position, previousStart.position);
                    }

                    joinEnds = !joinEnds;
                }
            }
        }
    }

    /// <summary>
    /// Handles a target exactly -z. LT aims at the target's LB and RT at the target's RB; LB and RB
    /// are cleared. One chained row runs from own moved-in RT to the target's moved-in RB, both
    /// sliding -x together, so each segment runs along z. Then one segment links own moved-in LT to
    /// the target's moved-in LB.
    /// </summary>
    private void ConnectDown(CornersLogic target, float toolTipSize, float accuracy)
    {
        {
            LB.Target = null;
            RB.Target = null;
            LT.Target = target.LB.transform;
            RT.Target = target.RB.transform;

            Vector3 rtTarget = RT.transform.position;
            rtTarget.z -= (toolTipSize);
            rtTarget.x -= (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            Vector3 rbTargetEL = target.RB.transform.position;
            rbTargetEL.z += (toolTipSize);
            rbTargetEL.x -= (toolTipSize);

            Vector3 lbTargetEL = target.LB.transform.position;
            lbTargetEL.z += (toolTipSize);
            lbTargetEL.x += (toolTipSize);

            Vector3 ltTargetEL = target.LT.transform.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            {
                int i = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy));
                bool joinEnds = true;
                Transform previousStart = null;
                Transform previousEnd = null;
                int zz = 0;
                for (int xx = 0; xx < i + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // The zz term is zero, so only the -x slide of xx steps moves the start.
                        Vector3 hDrawPointXPos = rtTarget + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * zz * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;

                        Vector3 drawPointEndingPosXEL = rbTargetEL + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;
                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);

                        if (previousStart != null)
                        {
                            if (joinEnds)
                            {
                                AddLineBetweenPoints(drPointEndingObj.transform.position, previousEnd.position);
                            }
                            else
                            {
                                AddLineBetweenPoints(drPointStartingObj.transform.position, previousStart.position);
                            }

                            joinEnds = !joinEnds;
                        }

                        previousStart = drPointStartingObj.transform;
                        previousEnd = drPointEndingObj.transform;
                    }
                }

                // This runs once; with zz 0 the start is own moved-in LT and the end is the
                // target's moved-in LB.
                Vector3 hDrawPointZPos = ltTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                Vector3 drawPointEndingPos = lbTargetEL + (new Vector3(-1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);

                if (previousStart != null)
                {
                    if (joinEnds)
                    {
                        AddLineBetweenPoints(drPointObj2.transform.position, previousEnd.position);
                    }
                    else
                    {
                        AddLineBetweenPoints(drPointObjw.transform.position, previousStart.position);
                    }

                    joinEnds = !joinEnds;
                }
            }
        }
    }
    /// <summary>
    /// Handles a target exactly +z. LB aims at the target's LT and RB at the target's RT; LT and RT
    /// are cleared. One chained row runs from own moved-in RB to the target's moved-in RT, both
    /// sliding -x, and then one segment links own moved-in LB to the target's moved-in LT.
    /// </summary>
    private void ConnectUp(CornersLogic target, float toolTipSize, float accuracy)
    {

        {
            LB.Target = target.LT.transform;
            RB.Target = target.RT.transform;
            LT.Target = null;
            RT.Target = null;

            Vector3 rbTarget = RB.transform.position;
            rbTarget.z += (toolTipSize);
            rbTarget.x -= (toolTipSize);

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 rtTargetEl = target.RT.transform.position;
            rtTargetEl.z -= (toolTipSize);
            rtTargetEl.x -= (toolTipSize);

            Vector3 ltTargetEL = target.LT.transform.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            Vector3 lbTargetEl = target.LB.transform.position;
            lbTargetEl.z += (toolTipSize);
            lbTargetEl.x += (toolTipSize);


            {
                int i = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy));
                bool joinEnds = true;
                Transform previousStart = null;
                Transform previousEnd = null;
                int zz = 0;
                for (int xx = 0; xx < i + 1; xx++)
                {
                    if (zz == 0)
                    {
                        Vector3 hDrawPointXPos = rbTarget + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * zz * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;
                        // Names the row's own draw points "0x", "1x", … and their ends "0y", "1y",
                        // … by row index. The copies made in AddLineBetweenPoints get S/E names
                        // instead.
                        drPointStartingObj.name = xx.ToString() + "x";

                        Vector3 drawPointEndingPosXEL = rtTargetEl + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;
                        drPointEndingObj.name = xx.ToString() + "y";
                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);

                        if (previousStart != null)
                        {
                            if (joinEnds)
                            {
                                AddLineBetweenPoints(drPointEndingObj.transform.position, previousEnd.position);
                            }
                            else
                            {
                                AddLineBetweenPoints(drPointStartingObj.transform.position, previousStart.position);
                            }

                            joinEnds = !joinEnds;
                        }

                        previousStart = drPointStartingObj.transform;
                        previousEnd = drPointEndingObj.transform;
                    }
                }

                // This runs once; with zz 0 the start is own moved-in LB.
                Vector3 hDrawPointZPos = lbTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                // With zz 0, the end is exactly the target's moved-in LT.
                Vector3 drawPointEndingPos = ltTargetEL + (new Vector3(-1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);

                if (previousStart != null)
                {
                    if (joinEnds)
                    {
                        AddLineBetweenPoints(drPointObj2.transform.position, previousEnd.position);
                    }
                    else
                    {
                        AddLineBetweenPoints(drPointObjw.transform.position, previousStart.position);
                    }

                    joinEnds = !joinEnds;
                }
            }
        }
    }
    /// <summary>
    /// Uses no target. LB and RB point at each other, and LT and RT point at each other. The
    /// chained row runs from own moved-in RB to own moved-in RT, both sliding -x, so every segment
    /// crosses the square along z. One more segment runs from the moved-in LB to the moved-in LT.
    /// For an axis-aligned square one unit wide with an exact step count, the last row segment
    /// lands on that same left line.
    /// </summary>
    private void ConnectSelf(float toolTipSize, float accuracy)
    {
        {
            LB.Target = RB.transform;
            RB.Target = LB.transform;
            LT.Target = RT.transform;
            RT.Target = LT.transform;

            Vector3 rbTarget = RB.transform.position;
            rbTarget.z += (toolTipSize);
            rbTarget.x -= (toolTipSize);

            Vector3 lbTarget = LB.transform.position;
            lbTarget.z += (toolTipSize);
            lbTarget.x += (toolTipSize);

            Vector3 ltTarget = LT.transform.position;
            ltTarget.z -= (toolTipSize);
            ltTarget.x += (toolTipSize);

            Vector3 rtTargetEl = RT.transform.position;
            rtTargetEl.z -= (toolTipSize);
            rtTargetEl.x -= (toolTipSize);

            Vector3 ltTargetEL = LT.transform.position;
            ltTargetEL.z -= (toolTipSize);
            ltTargetEL.x += (toolTipSize);

            Vector3 lbTargetEl = LB.transform.position;
            lbTargetEl.z += (toolTipSize);
            lbTargetEl.x += (toolTipSize);


            {
                int i = (int)((1.0f - (2f * toolTipSize)) / (toolTipSize * accuracy));
                bool joinEnds = true;
                Transform previousStart = null;
                Transform previousEnd = null;
                // zz stays 0, as in the single-row methods, so zz-scaled terms vanish.
                int zz = 0;
                for (int xx = 0; xx < i + 1; xx++)
                {
                    if (zz == 0)
                    {
                        // The start slides -x from own moved-in RB by xx steps.
                        Vector3 hDrawPointXPos = rbTarget + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * zz * toolTipSize * accuracy);
                        GameObject drPointStartingObj = Instantiate(PrefDrawPoint, transform);
                        drPointStartingObj.transform.position = hDrawPointXPos;
                        drPointStartingObj.name = xx.ToString() + "x";

                        // The end slides -x by the same amount from own moved-in RT, so each row
                        // segment is parallel to z.
                        Vector3 drawPointEndingPosXEL = rtTargetEl + (new Vector3(-1, 0f, 0f) * xx * toolTipSize * accuracy + new Vector3(0f, 0f, 1f) * 0f * toolTipSize * accuracy);
                        GameObject drPointEndingObj = Instantiate(PrefDrawPoint, transform);
                        drPointEndingObj.transform.position = (drawPointEndingPosXEL);

                        drPointStartingObj.GetComponent<DebugLine>().Target = drPointEndingObj.transform;
                        drPointEndingObj.name = xx.ToString() + "y";
                        AddLineBetweenPoints(drPointStartingObj.transform.position, drPointEndingObj.transform.position);

                        if (previousStart != null)
                        {
                            if (joinEnds)
                            {
                                AddLineBetweenPoints(drPointEndingObj.transform.position, previousEnd.position);
                            }
                            else
                            {
                                AddLineBetweenPoints(drPointStartingObj.transform.position, previousStart.position);
                            }

                            joinEnds = !joinEnds;
                        }

                        previousStart = drPointStartingObj.transform;
                        previousEnd = drPointEndingObj.transform;
                    }
                }

                // This runs once; with zz 0 it links the moved-in LB to the moved-in LT and is
                // chained to the last row segment.
                Vector3 hDrawPointZPos = lbTarget + (new Vector3(0f, 0f, 1f) * zz * toolTipSize * accuracy);
                GameObject drPointObjw = Instantiate(PrefDrawPoint, transform);
                drPointObjw.transform.position = hDrawPointZPos;
                Vector3 drawPointEndingPos = ltTargetEL + (new Vector3(-1, 0f, 0f) * zz * toolTipSize * accuracy + new Vector3(0f, 0f, 0f) * 0f * toolTipSize * accuracy);
                GameObject drPointObj2 = Instantiate(PrefDrawPoint, transform);
                drPointObj2.transform.position = drawPointEndingPos;

                drPointObjw.GetComponent<DebugLine>().Target = drPointObj2.transform;

                AddLineBetweenPoints(drPointObjw.transform.position, drPointObj2.transform.position);

                if (previousStart != null)
                {
                    if (joinEnds)
                    {
                        AddLineBetweenPoints(drPointObj2.transform.position, previousEnd.position);
                    }
                    else
                    {
                        AddLineBetweenPoints(drPointObjw.transform.position, previousStart.position);
                    }

                    joinEnds = !joinEnds;
                }
            }
        }
    }

    /// <summary>
    /// Spawns two more draw points at the given world positions, parented to this transform, and
    /// links the first to the second through its DebugLine. It also records the pair as an Xline.
    /// The Connect* methods call it for both main segments and join segments, so every join also
    /// gets its own visible pair.
    /// </summary>
    private void AddLineBetweenPoints(Vector3 point1, Vector3 point2)
    {
        GameObject drPointStartingObjXYL = Instantiate(PrefDrawPoint, transform);
        drPointStartingObjXYL.transform.position = point1;

        GameObject drPointEndingObjXYL = Instantiate(PrefDrawPoint, transform);
        drPointEndingObjXYL.transform.position = point2;

        drPointStartingObjXYL.GetComponent<DebugLine>().Target = drPointEndingObjXYL.transform;

        // Vector3 is a struct, so the Xline keeps the positions as they were at this moment, even
        // if draw points move later.
        Xline xline = new Xline();
        xline.StartPoint = point1;
        xline.EndPoint = point2;
        TheSubLines.Add(xline);
        // The suffix is the Count after the Add, so the first recorded line names its points "S1"
        // and "E1", and the tenth names them "S10" and "E10".
        drPointStartingObjXYL.name = "S" + TheSubLines.Count.ToString();
        drPointEndingObjXYL.name = "E" + TheSubLines.Count.ToString();
    }
}

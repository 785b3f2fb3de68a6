using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One dark pixel of the bitmap, a unit cube at (x, 0, y). Its neighbour lists hold one slot per
/// search direction, in LineRunner's order: +x, -x, +z, -z, +x+z, -x+z, +x-z, -x-z.
/// </summary>
public class PixelCube : MonoBehaviour
{
    public Renderer MyMaterial;
    public List<Vector3> directionsList = new List<Vector3>();
    public int BiggestNeighbourCount;
    public Vector3 BiggestNeighbourDirection;
    public List<int> neighboursInDirectionCount = new List<int>();
    public List<PixelCube> neighboursInDirection = new List<PixelCube>();
    public List<PixelCube> NeighbourPixelCubes = new List<PixelCube>();
    public bool FindNeighboursDone;

    // The pixel step of each slot, one pixel even on the diagonals.
    private static readonly int[] slotStepX = { 1, -1, 0, 0, 1, -1, 1, -1 };
    private static readonly int[] slotStepZ = { 0, 0, 1, -1, 1, 1, -1, -1 };

    /// <summary>
    /// Fills every slot from pixels, the cubes of the bitmap indexed by pixel x and y (null where a
    /// pixel is light): the adjacent cube or null, and how many cubes follow on without a gap.
    /// </summary>
    public void FindNeighbours(PixelCube[,] pixels)
    {
        neighboursInDirection.Clear();
        neighboursInDirectionCount.Clear();
        NeighbourPixelCubes.Clear();
        int x = (int)transform.localPosition.x;
        int z = (int)transform.localPosition.z;
        for (int f = 0; f < slotStepX.Length; f++)
        {
            int count = 0;
            while (PixelAt(pixels, x + slotStepX[f] * (count + 1), z + slotStepZ[f] * (count + 1)) != null)
            {
                count++;
            }
            PixelCube neighbour = PixelAt(pixels, x + slotStepX[f], z + slotStepZ[f]);
            neighboursInDirection.Add(neighbour);
            neighboursInDirectionCount.Add(count);
            if (neighbour != null)
            {
                NeighbourPixelCubes.Add(neighbour);
            }
        }
        FindNeighboursDone = true;
    }

    private static PixelCube PixelAt(PixelCube[,] pixels, int x, int z)
    {
        if (x < 0 || z < 0 || x >= pixels.GetLength(0) || z >= pixels.GetLength(1))
        {
            return null;
        }
        return pixels[x, z];
    }
}

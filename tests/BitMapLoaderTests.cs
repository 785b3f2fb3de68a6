/*
 * Checks that LoadBitmap puts one cube at each dark pixel, bottom row first, with its neighbour
 * slots filled, and that a second load destroys those cubes and builds new ones.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BitMapLoaderTests
{
    [Fact]
    public void LoadBitmapMakesACubePerDarkPixelWithItsNeighbours()
    {
        // greys.png, 4 x 3, top row first; # black, g grey 127 (dark), G grey 128 (light):
        //   #...
        //   #.gG
        //   ###.
        BitMapLoader loader = new ExampleScene().TheBitmap;

        loader.LoadBitmap(TestData.Picture("greys.png"));

        // The grey 127 pixel counts as dark because 127/255 ≈ 0.498 is below 0.5, while 128/255 ≈
        // 0.502 is not.
        Assert.Equal(new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f),
            new Vector3(0f, 0f, 1f), new Vector3(2f, 0f, 1f), new Vector3(0f, 0f, 2f) },
            loader.AllPixelCubes.Select(cube => cube.transform.position));
        PixelCube corner = loader.AllPixelCubes[0];
        PixelCube middle = loader.AllPixelCubes[1];
        Assert.True(corner.FindNeighboursDone);
        // Slots +x, -x, +z, -z, +x+z, -x+z, +x-z, -x-z.
        Assert.Equal(new[] { 2, 0, 2, 0, 0, 0, 0, 0 }, corner.neighboursInDirectionCount);
        Assert.Equal(new[] { middle, null, loader.AllPixelCubes[3], null, null, null, null, null }, corner.neighboursInDirection);
        Assert.Equal(new[] { 1, 1, 0, 0, 1, 1, 0, 0 }, middle.neighboursInDirectionCount);
        Assert.Equal(new[] { loader.AllPixelCubes[2], corner, loader.AllPixelCubes[4], loader.AllPixelCubes[3] }, middle.NeighbourPixelCubes);
    }

    [Fact]
    public void ASecondLoadReplacesTheCubes()
    {
        BitMapLoader loader = new ExampleScene().TheBitmap;
        loader.LoadBitmap(TestData.Picture("greys.png"));
        PixelCube[] first = loader.AllPixelCubes.ToArray();

        loader.LoadBitmap(TestData.Picture("rectangle.png"));

        // The stub's Destroy only sets the flag, so the old cubes are still reachable here.
        Assert.All(first, cube => Assert.True(cube.gameObject.destroyed));
        Assert.Equal(12, loader.AllPixelCubes.Count);
        Assert.Empty(loader.AllPixelCubes.Intersect(first));
    }
}

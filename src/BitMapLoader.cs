using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Turns the dark pixels of an image file into pixel cubes under this object, 1 pixel to 1 unit.
/// </summary>
public class BitMapLoader : MonoBehaviour
{
    public List<PixelCube> AllPixelCubes = new List<PixelCube>();
    public GameObject PrefPixelCube;

    /// <summary>
    /// Replaces the cubes of an earlier load with one cube for each pixel darker than mid-grey.
    /// Pixel (x, y) goes to (x, 0, y) with y = 0 the bottom row, so G-code Y runs up the picture.
    /// </summary>
    public void LoadBitmap(string fileName)
    {
        for (int i = 0; i < AllPixelCubes.Count; i++)
        {
            Destroy(AllPixelCubes[i].gameObject);
        }
        AllPixelCubes.Clear();

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(fileName));
        PixelCube[,] pixels = new PixelCube[texture.width, texture.height];
        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                Color pixel = texture.GetPixel(x, y);
                if ((pixel.r + pixel.g + pixel.b) / 3f < 0.5f)
                {
                    GameObject cube = Instantiate(PrefPixelCube, transform);
                    cube.transform.localPosition = new Vector3(x, 0f, y);
                    pixels[x, y] = cube.GetComponent<PixelCube>();
                    AllPixelCubes.Add(pixels[x, y]);
                }
            }
        }

        for (int i = 0; i < AllPixelCubes.Count; i++)
        {
            AllPixelCubes[i].FindNeighbours(pixels);
        }
    }
}

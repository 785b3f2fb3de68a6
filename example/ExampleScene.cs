using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds in code the scene that Unity would load, the scripts wired to
/// their prefabs, and runs a frame.
/// </summary>
public class ExampleScene
{
    public readonly List<GameObject> Roots = new List<GameObject>();
    public readonly GameObject PrefDrawPoint;
    public readonly GameObject PrefPixelCube;
    public readonly GameObject PrefCornerSquare;
    public readonly BitMapLoader TheBitmap;
    public readonly Transform LineParent;
    public readonly XLineShower TheXLineShower;
    public readonly LineRunner TheLineRunner;

    public ExampleScene()
    {
        PrefDrawPoint = NewDrawPoint("DrawPoint");

        PrefPixelCube = new GameObject("PixelCube");
        PrefPixelCube.AddComponent<PixelCube>().MyMaterial = PrefPixelCube.AddComponent<Renderer>();

        // A square one unit across, a corner marker at each of its corners.
        PrefCornerSquare = NewDrawPoint("CornerSquare");
        CornersLogic corners = PrefCornerSquare.AddComponent<CornersLogic>();
        corners.PrefDrawPoint = PrefDrawPoint;
        corners.LB = NewCorner("LB", -0.5f, -0.5f);
        corners.RB = NewCorner("RB", 0.5f, -0.5f);
        corners.LT = NewCorner("LT", -0.5f, 0.5f);
        corners.RT = NewCorner("RT", 0.5f, 0.5f);
        corners.Corners = new List<Transform> { corners.LB.transform, corners.RB.transform, corners.LT.transform, corners.RT.transform };

        TheBitmap = NewRoot("BitMapLoader").AddComponent<BitMapLoader>();
        TheBitmap.PrefPixelCube = PrefPixelCube;
        LineParent = NewRoot("LineParent").transform;
        TheXLineShower = NewRoot("XLineShower").AddComponent<XLineShower>();
        TheXLineShower.PrefDrawPoint = PrefDrawPoint;
        TheLineRunner = NewRoot("LineRunner").AddComponent<LineRunner>();
        TheLineRunner.TheBitmap = TheBitmap;
        TheLineRunner.LineParent = LineParent;
        TheLineRunner.PrefStartObject = PrefCornerSquare;
        TheLineRunner.PrefEndObject = PrefCornerSquare;
        TheLineRunner.TheXLineShower = TheXLineShower;
    }

    /// <summary>
    /// One frame: Update of every MonoBehaviour in the scene that has one, found by name as Unity
    /// finds it.
    /// </summary>
    public void RunFrame()
    {
        foreach (GameObject root in Roots)
        {
            UpdateHierarchy(root.transform);
        }
    }

    private static void UpdateHierarchy(Transform node)
    {
        foreach (MonoBehaviour behaviour in node.gameObject.GetComponents<MonoBehaviour>())
        {
            MethodInfo update = behaviour.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            update?.Invoke(behaviour, null);
        }
        for (int i = 0; i < node.childCount; i++)
        {
            UpdateHierarchy(node.GetChild(i));
        }
    }

    private GameObject NewRoot(string name)
    {
        GameObject root = new GameObject(name);
        Roots.Add(root);
        return root;
    }

    // A point with a DebugLine whose Line2D is a blank placeholder child.
    private static GameObject NewDrawPoint(string name)
    {
        GameObject point = new GameObject(name);
        GameObject line2D = new GameObject("Line2D");
        line2D.transform.parent = point.transform;
        point.AddComponent<DebugLine>().Line2D = line2D.transform;
        return point;
    }

    private DebugLine NewCorner(string name, float x, float z)
    {
        GameObject corner = NewDrawPoint(name);
        corner.transform.parent = PrefCornerSquare.transform;
        corner.transform.localPosition = new Vector3(x, 0f, z);
        return corner.GetComponent<DebugLine>();
    }
}

/*
 * Parses eleven command-line arguments, builds the scene in code, loads the image into its
 * BitMapLoader, passes the parsed settings to StartLineRunner and then runs one frame; with fewer
 * arguments it prints the usage and the mode names and returns 1.
 */
using System;
using System.Globalization;

/// <summary>
/// Loads an image, runs LineRunner.StartLineRunner on it and writes the G-code file.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 11)
        {
            Console.WriteLine("usage: dotnet run --project example -- IMAGE GCODE accuracy toolTipSize SpindleSpeed FeedRate SafeZPos layerHeight depth QUALITY PATHING");
            Console.WriteLine("  QUALITY: " + string.Join(", ", Enum.GetNames<LineRunner.EnumQualityMode>()));
            Console.WriteLine("  PATHING: " + string.Join(", ", Enum.GetNames<LineRunner.EnumPathingMode>()));
            return 1;
        }

        // Numbers are read with the invariant culture, so "0.1" means one tenth on any machine, a
        // German one included.
        CultureInfo dot = CultureInfo.InvariantCulture;
        ExampleScene scene = new ExampleScene();
        scene.TheBitmap.LoadBitmap(args[0]);
        scene.TheLineRunner.StartLineRunner(args[1], float.Parse(args[2], dot), float.Parse(args[3], dot),
            int.Parse(args[4], dot), int.Parse(args[5], dot), float.Parse(args[6], dot), float.Parse(args[7], dot),
            float.Parse(args[8], dot), Enum.Parse<LineRunner.EnumQualityMode>(args[9]),
            Enum.Parse<LineRunner.EnumPathingMode>(args[10]));
        scene.RunFrame();
        return 0;
    }
}

using System;
using System.IO;

/// <summary>The pictures in tests/data. Each file's rows are listed where a test uses it.</summary>
public static class TestData
{
    public static string Picture(string name)
    {
        return Path.Combine(AppContext.BaseDirectory, "data", name);
    }
}

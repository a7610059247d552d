// Stand-in for the maker's own S24 library (not public, not the maker's code): S24Version.
// It parses a dotted version string ("", "1.0.0", "23.1", "1.0.0.0", "4.9.1b") into
// Major.Minor.Build and compares versions part by part. Missing parts are 0, so "" and null
// read as 0.0.0; each part keeps only its leading digits ("1b" -> 1, "x" -> 0); parts after the
// third are ignored. ToString() gives "Major.Minor.Build".
using System;

public sealed class S24Version
{
    private readonly int major;
    private readonly int minor;
    private readonly int build;

    public S24Version(string version)
    {
        string[] parts = (version ?? string.Empty).Trim().Split('.');
        major = ParsePart(parts, 0);
        minor = ParsePart(parts, 1);
        build = ParsePart(parts, 2);
    }

    private static int ParsePart(string[] parts, int index)
    {
        if (index >= parts.Length) return 0;
        string part = parts[index].Trim();
        int length = 0;
        while (length < part.Length && char.IsAsciiDigit(part[length])) length++;
        return length > 0 && int.TryParse(part.AsSpan(0, length), out int value) ? value : 0;
    }

    public override string ToString() => $"{major}.{minor}.{build}";

    private static int Compare(S24Version left, S24Version right)
    {
        int result = left.major.CompareTo(right.major);
        if (result == 0) result = left.minor.CompareTo(right.minor);
        if (result == 0) result = left.build.CompareTo(right.build);
        return result;
    }

    // C# needs < with > and <= with >=; the project uses < and >=.
    public static bool operator <(S24Version left, S24Version right) => Compare(left, right) < 0;
    public static bool operator >(S24Version left, S24Version right) => Compare(left, right) > 0;
    public static bool operator <=(S24Version left, S24Version right) => Compare(left, right) <= 0;
    public static bool operator >=(S24Version left, S24Version right) => Compare(left, right) >= 0;
}

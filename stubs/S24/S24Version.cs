// Stand-in for the maker's own S24 library (not public, not the maker's code): S24Version.
// It parses a dotted version string ("", "1.0.0", "23.1", "1.0.0.0", "4.9.1b") into
// Major.Minor.Build and compares versions part by part. Missing parts are 0, so "" and null
// read as 0.0.0; each part keeps only its leading digits ("1b" -> 1, "x" -> 0); parts after the
// third are ignored. ToString() gives "Major.Minor.Build". A string converts implicitly, so a
// version can be compared with a version string (e.g. version >= "24.1.0").
using System;

public sealed class S24Version : IComparable<S24Version>, IComparable, IEquatable<S24Version>
{
    public int Major { get; set; }
    public int Minor { get; set; }
    public int Build { get; set; }

    public S24Version(string version)
    {
        string[] parts = (version ?? string.Empty).Trim().Split('.');
        Major = ParsePart(parts, 0);
        Minor = ParsePart(parts, 1);
        Build = ParsePart(parts, 2);
    }

    private static int ParsePart(string[] parts, int index)
    {
        if (index >= parts.Length) return 0;
        string part = parts[index].Trim();
        int length = 0;
        while (length < part.Length && char.IsAsciiDigit(part[length])) length++;
        return length > 0 && int.TryParse(part.AsSpan(0, length), out int value) ? value : 0;
    }

    public static implicit operator S24Version(string version) => new S24Version(version);

    public override string ToString() => $"{Major}.{Minor}.{Build}";

    public int CompareTo(S24Version other)
    {
        if (other is null) return 1;
        int result = Major.CompareTo(other.Major);
        if (result == 0) result = Minor.CompareTo(other.Minor);
        if (result == 0) result = Build.CompareTo(other.Build);
        return result;
    }

    int IComparable.CompareTo(object obj) => obj switch
    {
        null => 1,
        S24Version other => CompareTo(other),
        _ => throw new ArgumentException("Object is not an S24Version.", nameof(obj)),
    };

    public bool Equals(S24Version other) => other is not null && CompareTo(other) == 0;
    public override bool Equals(object obj) => obj is S24Version other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Major, Minor, Build);

    // null orders below every version; two nulls are equal.
    private static int Compare(S24Version left, S24Version right) =>
        left is null ? (right is null ? 0 : -1) : left.CompareTo(right);

    public static bool operator ==(S24Version left, S24Version right) => Compare(left, right) == 0;
    public static bool operator !=(S24Version left, S24Version right) => Compare(left, right) != 0;
    public static bool operator <(S24Version left, S24Version right) => Compare(left, right) < 0;
    public static bool operator >(S24Version left, S24Version right) => Compare(left, right) > 0;
    public static bool operator <=(S24Version left, S24Version right) => Compare(left, right) <= 0;
    public static bool operator >=(S24Version left, S24Version right) => Compare(left, right) >= 0;
}

// Stands in for the plug-in's hidden string table: it returns the key itself, as invariant
// decimal text, and holds no table.
using System.Globalization;

public static class StringTable
{
    public static string br(int key)
    {
        return key.ToString(CultureInfo.InvariantCulture);
    }
}

// Stands in for the plug-in's hidden number table: it returns the key itself and holds no table.
public static class IndexHelper
{
    public static int bu(int key)
    {
        return key;
    }
}

namespace QuaviTra.BasicHelper
{
    /// <summary>
    /// Imported with "using static" by the EE31 enums; it has no members the code uses.
    /// </summary>
    public static class BasicInterfaceHelper
	{
	}
}

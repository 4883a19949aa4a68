using System.Resources;

/// <summary>
/// Declares no fields or methods; only the empty constructor below is defined.
/// </summary>
internal class EmbeddedResourceFinder
{

    public EmbeddedResourceFinder()
    {
    }
}

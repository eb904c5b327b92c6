/// <summary>
/// An empty class holding no fields, properties or methods beyond its constructor.
/// </summary>
public class JournalModeResult
{
    public JournalModeResult()
    {
    }
}

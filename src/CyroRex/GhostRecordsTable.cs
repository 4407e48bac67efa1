namespace CyroRex
{
    /// <summary>
    /// Table of recorded ghost runs.
    /// </summary>
    public class GhostRecordsTable
    {
    }
}

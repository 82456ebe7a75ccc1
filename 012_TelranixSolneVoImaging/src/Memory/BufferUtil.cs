namespace Telranix.SolneVo.Imaging.Memory
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class BufferUtil
    {
    }
}

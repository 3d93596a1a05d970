namespace publicType
{
    /// <summary>
    /// One entry of the curve cache-size box (Cbb_Limit): BufferCnt points, shown as BufferName; 0 means no limit.
    /// </summary>
    public class DataBufferDef
    {
        public int BufferCnt { get; set; }
        public string BufferName { get; set; }
    }
}

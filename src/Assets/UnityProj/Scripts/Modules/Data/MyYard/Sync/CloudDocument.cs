namespace Gravity.Farm
{
    /// <summary>
    /// 云存储可同步的文档
    /// </summary>
    public class CloudDocument
    {
        /// <summary>
        /// 文档版本
        /// </summary>
        public int docVersion;

        /// <summary>
        /// 文档哈希
        /// </summary>
        public string hash;

        /// <summary>
        /// 数据
        /// </summary>
        public string data;
    }
}

namespace Gravity.Farm
{
    /// <summary>
    /// 增量更新
    /// </summary>
    public class CloudPatch
    {
        /// <summary>
        /// 原文档的版本
        /// </summary>
        public int sourceDocVersion;

        /// <summary>
        /// 目标文档的版本
        /// </summary>
        public int targetDocVersion;

        /// <summary>
        /// 目标升级到哪个版本时的哈希
        /// </summary>
        public string hash;

        /// <summary>
        /// 数据
        /// </summary>
        public string diff;
    }
}

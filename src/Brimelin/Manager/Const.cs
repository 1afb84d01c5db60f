namespace Brimelin.Manager
{
    /// <summary>
    /// Manager で使う数値の定数
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// 1
        /// </summary>
        public const int NUM_ONE = 1;
        /// <summary>
        /// 10000000（Ticks を秒に直す除数：1秒 = 10,000,000 × 100ns）
        /// </summary>
        public const int NUM_10000000 = 10000000;
    }
}

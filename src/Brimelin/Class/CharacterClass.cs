using System;

namespace Brimelin.Class
{
    /// <summary>
    /// キャラクター情報（複数）
    /// </summary>
    [Serializable]
    public class CharacterClass
    {
        /// <summary>
        /// キャラクター情報リスト
        /// </summary>
        public CharaClass[] charaList;
    }
}

using UnityEngine;

namespace Brimelin.Class
{
    /// <summary>
    /// バイト情報
    /// </summary>
    public class BaitoClass
    {

        /// <summary>
        /// クリアフラグ
        /// </summary>
        public bool IsCleared;

        /// <summary>
        /// 失敗フラグ
        /// </summary>
        public bool IsFailure;

        /// <summary>
        /// 都市インデックス
        /// </summary>
        public int CurrentCityIndex;

        /// <summary>
        /// 店舗情報
        /// </summary>
        public StoreClass CurrentStore;

        /// <summary>
        /// ゲーム中の時間
        /// </summary>
        public float GamingTime;
        /// <summary>
        /// 所ミスタップ回数
        /// </summary>
        public int MissTouchCount;
        /// <summary>
        /// チェーン数
        /// </summary>
        public int ChainMaxCount;
        /// <summary>
        /// 最高メーター距離表示.
        /// </summary>
        public float ForwardMeterMax;

        /// <summary>
        /// コンボ数
        /// </summary>
        public int ComboMaxCount;

        /// <summary>
        /// 合計金額
        /// </summary>
        public int TotalPrice;


        /// <summary>
        /// ドロップ数 横
        /// </summary>
        public readonly int HorizontalDropCount = 8;
        /// <summary>
        /// ドロップ数 縦
        /// </summary>
        public readonly int VerticalDropCount = 13;
        /// <summary>
        /// ドロップの横幅（当たり判定兼用）
        /// </summary>
        public readonly float DropRTfSizeDelta = 155.25f;
        /// <summary>
        /// ドロップの落下スピード（Y軸。馬力）
        /// </summary>
        public readonly float DropFallingSpeed = 931.5f;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cityIndex">都市インデックス</param>
        /// <param name="store">店舗情報</param>
        public BaitoClass(int cityIndex, StoreClass store)
        {
            IsCleared = false;
            IsFailure = false;

            CurrentCityIndex = cityIndex;
            CurrentStore = store;
            TotalPrice = 0;
            GamingTime = 0;
            MissTouchCount = 0;
            ChainMaxCount = 0;
            ForwardMeterMax = 0;
        }
    }
}

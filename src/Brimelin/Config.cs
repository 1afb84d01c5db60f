/*
 * Holds fixed settings read elsewhere in the game: screen and camera sizes, object tags, asset key
 * prefixes, stamina, tea, gacha, combo, fever and ad-wait values, time-unit factors, store links
 * and the purchase-check key. Everything is const except the two relative canvas sizes at the end,
 * which are static fields that other code can change at runtime.
 */
using UnityEngine;

namespace Brimelin
{
    public static class Config
    {
        /// <summary>
        /// 1242 by 2208 is exactly a 9:16 portrait ratio, since 1242 / 2208 = 0.5625.
        /// </summary>
        public const int CANVAS_FIT_WIDTH = 1242;                  /* キャンバスサイズ */
        public const int CANVAS_FIT_HEIGHT = 2208;
        public const float CAMERA_ORTHOGRAPHIC_SIZE = 5.4f;         /* カメラ投影範囲(orthographicSize) */
        public const string BASE_NODE_TAG = "BaseNode";        /* タグ名【BaseNode】 */
        public const string NO_DESTROY_TAG = "NoDestroy";       /* タグ名【NoDestroy】 */
        public const string DROP_TAG = "Drop";              /* タグ名【Drop】 */
        public const string SPECIAL_CROSS_DROP_TAG = "SpecialCrossDrop";    /* タグ名【SpecialCrossDrop】 */
        public const int SPECIAL_CROSS_CHARA_KEY = -1;                      /* スペシャルクロス敵の特別キー */

        public const string AAS_CHRACTER_MULTIPLE_UI_INITIAL = "chara_multi_ui_";       /* teacher_model以外のキャラ画像取得用の動的アセットリストキー(初期値) */
        public const string AAS_CHARA_SINGLE_SPRITE_INITIAL = "chara_single_";         /* teacher_model以外のキャラ画像取得用の動的アセットリストキー(初期値) */
        public const float INDICATOR_WAIT_MAXIMUM_TIME = 6f;       /* ネットワークインジケータの最長表示時間 */
        public const int GAME_EVENT_HISTORY_COUNT = 10;             /* ゲームイベント値の記録時に保管する数(確率発動制御用) */
        /// <summary>
        /// At one tea per three minutes, a full batch of 25 would take 75 minutes.
        /// </summary>
        public const int STAMINA_CURE_MAX_OTYA_COUNT = 25;          /* おちゃ回復の都度最大獲得数(スタミナ最大値を100とした際の値) */
        public const int STAMINA_CURE_ONE_TIME_MINUTE = 3;          /* おちゃの1回獲得にかかる時間(分単位) */
        public const int BAITO_REVIVAL_OTYA_COUNT = 3;              /* 再開バイトおちゃ回復数 */
        public const int GACHA_OTYA_COUNT = 50;                     /* ガチャ時に消費するおちゃ数 */
        public const float BAITO_DROP_COMBO_TIME_JUDGE_SEC = 1f;    /* 1ドロップ終了後、次のドロップ開始までの経過有効時間(秒格納) */
        public const float ADMOB_REWARD_MOVIE_LOADED_WAIT_MAXIMUM_TIME = 10f;       /* AdMob動画ロード完了待ち最長時間 */
        public const float ADMOB_INTERSTITIAL_WAIT_MAXIMUM_TIME = 10f;              /* AdMobインタースティシャル広告ロード完了待ち最長時間 */

        public const int REWARD_MOVIE_OTYA_COUNT = 3;                                   /* 動画視聴によるおちゃ解放数 */
        public const long REWARD_MOVIE_VIEW_SPAN_SEC = 180;                             /* 動画視聴による解放回復時間（秒換算値） */
        public const float SPLIT_DROP_WAIT_TIME = 0.125f;                               /* プレイヤードロップ分割時の次Drop生成待機時間(秒単位) */
        /// <summary>
        /// A one-in-900 chance works out to about 0.11 percent per roll.
        /// </summary>
        public const int SPECIAL_DROP_INST_DENOMINATOR_NUM = 900;                       /* スペシャルドロップ確率（900分の1で発動） */
        public const int FEVER_START_COMBO_COUNT = 30;                                  /* フィーバ発動コンボ数 */
        public const float FEVERING_TIME_SEC = 10f;                                     /* フィーバ発動時間 */
        public const int FEVER_REPLACE_TO_SPECIAL_DROP_COUNT = 15;                      /* フィーバ中特殊先生ドロップへの置換えカウント数 */
        /// <summary>
        /// These are .NET tick counts, where one tick is 100 ns, so dividing a long tick value by
        /// this gives whole seconds and drops the remainder. For example, 35,000,000 ticks /
        /// 10,000,000 = 3.
        /// </summary>
        public const int TIME_DEVISION_SEC = 10_000_000;                                /* （秒単位算出用除算）1秒/100ns */
        public const long TIME_SECONDS = 10_000_000;       /* 乗算：設定した値を秒で扱いたい場合に使用（1秒 = 10,000,000 × 100ns */
        /// <summary>
        /// Each unit builds on the previous one as a compile-time long product. A minute is
        /// 600,000,000 ticks, and a day reaches 864,000,000,000, which is far beyond int range.
        /// </summary>
        public const long TIME_MINUTE = 60 * TIME_SECONDS; /* 乗算：設定した値を分で扱いたい場合に使用（1分 = 60秒 × 100ns */
        public const long TIME_HOUR = 60 * TIME_MINUTE;    /* 乗算：設定した値を時間で扱いたい場合に使用（1時間 = 60分 × 100ns */
        public const long TIME_DAY = 24 * TIME_HOUR;       /* 乗算：設定した値を日で扱いたい場合に使用（1日 = 24時間 × 100ns */
        public const string APP_STORE_URL = "https://play.google.com/store/apps/details?id=com.brimelin.dayodayo";                      /* 遷移先URL */
        /// <summary>
        /// Has a single format item {0}, which takes an id such as APP_STOR_BUNDLE_ID.
        /// </summary>
        public const string APP_STOR_URL_FORMAT = "market://details?id={0}";                             /* 遷移先URLフォーマット */
        public const string APP_STOR_BUNDLE_ID = "com.brimelin.dayodayo";                                /* バンドルID */
        public const string APP_STOR_IOS_ID = "YOUR_IOS_APP_ID";                                         /* iOS端末のストアID */
        public const string IOS_STORE_URL = "https://itunes.apple.com/jp/app/idYOUR_IOS_APP_ID";         /* iOS端末のストアURL */
        public const string IOS_STORE_SHORT_URL = "http://short.example/app-ios";                         /* iOS端末のストア用の短縮URL */
        public const string ANDROID_STORE_SHORT_URL = "http://short.example/app-android";                 /* Android端末のストア用の短縮URL */
        public const string ANDROID_STORE_URL = "https://play.google.com/store/apps/details?id=com.brimelin.dayodayo";                  /* Android端末のストアURL */
        /* 有料課金時のチェック用公開鍵 */
        public const string ANDROID_PURCHASE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";


        /// <summary>
        /// Unlike the const sizes above, these static fields are not compiled into callers. They
        /// start equal to the fit size and can be reassigned at runtime.
        /// </summary>
        public static int CANVAS_RERATIVE_WIDTH = CANVAS_FIT_WIDTH;
        public static int CANVAS_RERATIVE_HEIGHT = CANVAS_FIT_HEIGHT;
    }
}

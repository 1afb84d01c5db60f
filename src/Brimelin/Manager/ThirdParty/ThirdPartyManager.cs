/*
 * Wraps Google Mobile Ads and Firebase Analytics for the game. Start picks the iOS or Android ad
 * unit ids, subscribes to the rewarded video events, creates and loads the bottom banner, and
 * requests the first interstitial; all of this is skipped in the editor. Playing a rewarded video
 * stores three caller callbacks in static fields, waits up to about ten seconds for a load, then
 * shows the ad, and the SDK's event handlers later invoke those callbacks and stop the busy
 * indicator. Interstitials are polled the same way, and every close builds and loads a fresh one.
 * UIManager uses the banner show and hide calls, which do nothing in the editor or before the
 * banner exists.
 */
using System;
using System.Collections;
using Firebase.Analytics;
using Brimelin.Base;
using Brimelin.Manager.Sync;
using Brimelin.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brimelin.Manager.ThirdParty
{

    public class ThirdPartyManager : BaseSingletonMonoBehaviour<ThirdPartyManager>
    {
        /// <summary>
        /// Created once in InitAdMobBanner. It stays null in the editor, which the show and hide
        /// methods check for.
        /// </summary>
        private GoogleMobileAds.Api.BannerView m_AdMobBannerView;
        [Header("AdMob( Banner iOS )")]
        [SerializeField]
        private string m_AdMobBannerViewUnitId_iOS = "";
        [Header("AdMob( Banner Android)")]
        [SerializeField]
        private string m_AdMobBannerViewUnitId_Android = "";
        /// <summary>
        /// Filled by Start from the iOS or Android field. In the editor Start returns first, so it
        /// stays null.
        /// </summary>
        private string m_AdMobBannerViewUnitId;

        private GoogleMobileAds.Api.InterstitialAd m_AdMobInterstitial;
        [Header("AdMob( Interstitial iOS )")]
        [SerializeField]
        private string m_AdMobInterstitialUnitId_iOS = "";
        [Header("AdMob( Interstitial Android)")]
        [SerializeField]
        private string m_AdMobInterstitialUnitId_Android = "";
        private string m_AdMobInterstitialUnitId;

        /// <summary>
        /// Static so that the static RequestAdMobMovie and PlayAdMobRewardMovie can reach it. It
        /// holds the SDK's shared RewardBasedVideoAd instance once Start has run on a device.
        /// </summary>
        private static GoogleMobileAds.Api.RewardBasedVideoAd m_AdMobRewardMovie;
        [Header("AdMob( Movie iOS )")]
        [SerializeField]
        private string m_AdMobRewardMovieUnitId_iOS = "";
        [Header("AdMob( Movie Android )")]
        [SerializeField]
        private string m_AdMobRewardMovieUnitId_Android = "";
        private string m_AdMobRewardMovieUnitId;

        /// <summary>
        /// Static slots for the reward movie in progress. A second play request overwrites all
        /// three, so only the latest caller's callbacks fire.
        /// </summary>
        private static Action RewardMovieSuccessCallback = null;
        private static Action RewardMovieErrorCallback = null;
        private static Action RewardMovieFinalCallback = null;

        /// <summary>
        /// Start
        /// </summary>
        private IEnumerator Start()
        {
            // In the editor nothing is created, so the ad fields stay null and the play methods
            // take their editor shortcuts instead.
            if (SystemUtility.IsEditor) yield break;

            m_AdMobBannerViewUnitId = SystemUtility.IsIOS ? m_AdMobBannerViewUnitId_iOS : m_AdMobBannerViewUnitId_Android;
            m_AdMobInterstitialUnitId = SystemUtility.IsIOS ? m_AdMobInterstitialUnitId_iOS : m_AdMobInterstitialUnitId_Android;
            m_AdMobRewardMovieUnitId = SystemUtility.IsIOS ? m_AdMobRewardMovieUnitId_iOS : m_AdMobRewardMovieUnitId_Android;

            // Must be assigned before InitAdMonMovie, which subscribes the handlers to this
            // instance's events.
            m_AdMobRewardMovie = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;

            InitAdMonMovie();
            InitAdMobBanner();
            RequestAdMobInterstitial();
        }

        /// <summary>
        /// AdMob・動画広告の初期化処理
        /// </summary>
        private void InitAdMonMovie()
        {
            //動画読み込み成功
            m_AdMobRewardMovie.OnAdLoaded += HandleAdMobMovieLoaded;
            //動画読み込み失敗
            m_AdMobRewardMovie.OnAdFailedToLoad += HandleAdMobMovieFailedToLoad;
            //広告表示開始
            m_AdMobRewardMovie.OnAdOpening += HandleAdMobMovieOpened;
            //広告再生開始
            m_AdMobRewardMovie.OnAdStarted += HandleAdMobMovieStarted;
            //広告再生完了
            m_AdMobRewardMovie.OnAdRewarded += HandleAdMobMovieRewarded;
            //広告終了
            m_AdMobRewardMovie.OnAdClosed += HandleAdMobMovieClosed;
            //広告により、移動
            m_AdMobRewardMovie.OnAdLeavingApplication += HandleAdMobMovieLeftApplication;
        }

        /// <summary>
        /// AdMob・バナー広告の初期化処理
        /// </summary>
        void InitAdMobBanner()
        {
            // A standard-size banner anchored to the bottom of the screen. The handlers attached
            // below only log.
            m_AdMobBannerView = new GoogleMobileAds.Api.BannerView
                    (m_AdMobBannerViewUnitId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);

            // Called when an ad request has successfully loaded.
            m_AdMobBannerView.OnAdLoaded += this.HandleOnAdLoaded;
            // Called when an ad request failed to load.
            m_AdMobBannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            // Called when an ad is clicked.
            m_AdMobBannerView.OnAdOpening += this.HandleOnAdOpened;
            // Called when the user returned from the app after an ad click.
            m_AdMobBannerView.OnAdClosed += this.HandleOnAdClosed;
            // Called when the ad click caused the user to leave the application.
            m_AdMobBannerView.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;

            m_AdMobBannerView.LoadAd(this.AdMobCreateRequest());
        }

        /// <summary>
        /// Firebaseの計測機能を使うためのログイベント
        /// </summary>
        /// <param name="key">Key.</param>
        public void OnFirebaseAnalyticsSendLogEvent(string key)
        {
            // Sends the key both as the event name and as the value of Firebase's standard value
            // parameter, so the key must meet Firebase's event-name rules.
            Parameter[] paremeters =
            {
                new Parameter(FirebaseAnalytics.ParameterValue, key)
            };
            FirebaseAnalytics.LogEvent(key, paremeters);
        }

        /// <summary>
        /// AdMobリクエストを作る
        /// </summary>
        private GoogleMobileAds.Api.AdRequest AdMobCreateRequest()
        {
            // An empty request with no targeting or test-device settings, built fresh for every
            // load.
            return new GoogleMobileAds.Api.AdRequest.
                Builder()
                .Build();
        }

        /// <summary>
        /// AdMobインターステイシャル広告リクエスト
        /// </summary>
        public void RequestAdMobInterstitial()
        {
            // The previous interstitial is destroyed before a new one replaces it, because an
            // interstitial can only be shown once.
            if (this.m_AdMobInterstitial != null)
            {
                this.m_AdMobInterstitial.Destroy();
            }
            this.m_AdMobInterstitial = new GoogleMobileAds.Api.InterstitialAd(this.m_AdMobInterstitialUnitId);

            // Called when an ad request has successfully loaded.
            this.m_AdMobInterstitial.OnAdLoaded += this.HandleAdMobInterstitialLoaded;
            // Called when an ad request failed to load.
            this.m_AdMobInterstitial.OnAdFailedToLoad += this.HandleAdMobInterstitialFailedToLoad;
            // Called when an ad is shown.
            this.m_AdMobInterstitial.OnAdOpening += this.HandleAdMobInterstitialOpened;
            // Called when the ad is closed.
            this.m_AdMobInterstitial.OnAdClosed += this.HandleAdMobInterstitialClosed;
            // Called when the ad click caused the user to leave the application.
            this.m_AdMobInterstitial.OnAdLeavingApplication += this.HandleAdMobInterstitialLeftApplication;

            // Loading starts at once, and ShowAdMobInterstitial polls IsLoaded to learn when it
            // has finished.
            this.m_AdMobInterstitial.LoadAd(this.AdMobCreateRequest());
        }

        #region AdMobInterstitial

        public void HandleAdMobInterstitialLoaded(object sender, EventArgs args)
        {
            Debug.Log("Admob Interstitial HandleLoaded.");
        }

        public void HandleAdMobInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
        {
            // A failed load is only logged. The next ShowAdMobInterstitial call requests again if
            // nothing is loaded.
            Debug.Log("Admob Interstitial FailedToLoad : " + args.Message);
        }

        public void HandleAdMobInterstitialOpened(object sender, EventArgs args)
        {
            Debug.Log("Admob Interstitial Opened.");
        }

        public void HandleAdMobInterstitialLeftApplication(object sender, EventArgs args)
        {
            Debug.Log("Admob Interstitial LeftApplication.");
        }

        public void HandleAdMobInterstitialClosed(object sender, EventArgs args)
        {
            Debug.Log("Admob Interstitial Closed.");

            // Each close queues the next interstitial, so one is usually ready for the following
            // show.
            this.RequestAdMobInterstitial();
        }

        #endregion

        #region AdMobBannder

        /// <summary>
        /// バナー広告がページに挿入されたら発生
        /// </summary>
        public void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLoaded event received");
        }

        /// <summary>
        /// バナー広告の読み込みに失敗したら発生
        /// </summary>
        /// <param name="args">Arguments.</param>
        public void HandleOnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
        {
            // Banner failures are only logged; no reload is attempted.
            Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
        }

        /// <summary>
        /// バナー広告がクリックされたら発生
        /// </summary>
        public void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleAdOpened event received");
        }

        /// <summary>
        /// バナー広告がクリックされた後、アプリに戻ったら発生
        /// </summary>
        public void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClosed event received");
        }

        /// <summary>
        /// バナー広告のクリックによってアプリが一時停止すると発生
        /// </summary>
        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLeavingApplication event received");
        }

        #endregion


        #region AdMob

        /// <summary>
        /// AdMob・動画広告のリクエスト処理
        /// </summary>
        public static void RequestAdMobMovie()
        {
            Debug.Log("RequestAdMobMovie");
            // Loads into the static SDK instance with a fresh request and the unit id chosen in
            // Start. It requires Start to have assigned m_AdMobRewardMovie.
            m_AdMobRewardMovie.LoadAd(I.AdMobCreateRequest(), 
                                      I.m_AdMobRewardMovieUnitId);
        }

        /// <summary>
        /// AdMob・読み込み成功時のコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieLoaded(object sender, EventArgs args)
        {
            Debug.Log("HandleAdMobMovieLoaded.");
        }

        /// <summary>
        /// 読み込み失敗時のコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
        {
            Debug.Log("HandleAdMobMovieFailedToLoad : " + args.Message);

            // Stops the busy indicator started in PlayAdMobRewardMovie, then runs the error and
            // final callbacks once and clears both. When no error callback was given, the final
            // callback is not run here.
            SystemUtility.OnIndicatorStop();

            if (RewardMovieErrorCallback != null)
            {
                RewardMovieErrorCallback?.Invoke();
                RewardMovieFinalCallback?.Invoke();
                RewardMovieErrorCallback = null;
                RewardMovieFinalCallback = null;
            }
        }

        /// <summary>
        /// オープン時のコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleAdMobMovieOpened.");

            // Whichever of the open, start, close or leave events arrives first ends the
            // indicator; the later ones repeat the stop.
            SystemUtility.OnIndicatorStop();
        }

        /// <summary>
        /// 広告開始時のコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieStarted(object sender, EventArgs args)
        {
            Debug.Log("HandleAdMobMovieStarted.");

            SystemUtility.OnIndicatorStop();
        }

        /// <summary>
        /// 広告終了時のコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleAdMobMovieClosed.");

            SystemUtility.OnIndicatorStop();

            // The final callback is not cleared here; it stays stored until the next
            // PlayAdMobRewardMovie call replaces it.
            RewardMovieFinalCallback?.Invoke();
        }

        /// <summary>
        /// 広告中断のコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieLeftApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleAdMobMovieLeftApplication.");

            SystemUtility.OnIndicatorStop();
        }

        /// <summary>
        /// 広告終了して、Rewardも入手したのコールバック
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public void HandleAdMobMovieRewarded(object sender, GoogleMobileAds.Api.Reward args)
        {
            Debug.Log("HandleAdMobMovieRewarded.");

            // Grants the reward through the success callback. Like the final callback, it stays
            // stored rather than being cleared.
            RewardMovieSuccessCallback?.Invoke();
        }
        #endregion

        #region RewardMovieStream

        /// <summary>
        /// Rewardムービーを再生する
        /// </summary>
        /// <param name="successCallback">Success callback.</param>
        /// <param name="errorCallBack">Error call back.</param>
        /// <param name="finalCallback">Final callback.</param>
        public void OnPlayAdMobRewardMovie(Action successCallback = null, Action errorCallBack = null, Action finalCallback = null)
        {
            // The SyncManager flag is set before every play request; nothing in this class resets
            // it.
            SyncManager.I.IsBlockAdByRevivalToAdClosed = true;
            StartCoroutine(PlayAdMobRewardMovie(successCallback, errorCallBack, finalCallback));
        }

        /// <summary>
        /// Rewardムービーを再生する
        /// </summary>
        /// <returns>The ad mob reward movie.</returns>
        /// <param name="successCallback">Success callback.</param>
        /// <param name="errorCallBack">Error call back.</param>
        private static IEnumerator PlayAdMobRewardMovie(Action successCallback, Action errorCallBack, Action finalCallback)
        {
            // The callbacks are stored first so that the SDK handlers, which run outside this
            // coroutine, can find them.
            RewardMovieSuccessCallback = successCallback;
            RewardMovieErrorCallback = errorCallBack;
            RewardMovieFinalCallback = finalCallback;

            // In the editor no ad exists, so the reward is granted at once. Success runs, then
            // final, and both are cleared, while the error callback stays stored.
            if (SystemUtility.IsEditor) 
            {
                RewardMovieSuccessCallback?.Invoke();
                RewardMovieFinalCallback?.Invoke();
                RewardMovieSuccessCallback = null;
                RewardMovieFinalCallback = null;
                yield break;
            }

            // Outside the editor with no SDK instance, the coroutine ends without running any
            // callback and never starts the indicator.
            if (m_AdMobRewardMovie == null) yield break;

            float elapsedTime = 0;
            SystemUtility.OnIndicatorStart(false);

            // A load is requested only when none is ready, so a movie preloaded earlier is shown
            // without waiting.
            if (m_AdMobRewardMovie.IsLoaded() == false)
            {
                RequestAdMobMovie();
            }

            yield return null;

            // Polls once per frame and adds each frame's Time.deltaTime, checking the limit before
            // the add. At 60 frames per second, about 600 frames pass before elapsedTime exceeds 10
            // and the error path runs. A load failure reported to HandleAdMobMovieFailedToLoad
            // clears the error callback but does not end this loop, which later times out without
            // running the callbacks again.
            while (m_AdMobRewardMovie.IsLoaded() == false)
            {
                //10秒後
                if (elapsedTime > Config.ADMOB_REWARD_MOVIE_LOADED_WAIT_MAXIMUM_TIME)
                {
                    Debug.Log("AdMobRewardMovie Load Error.");
                    SystemUtility.OnIndicatorStop();
                    if (RewardMovieErrorCallback != null)
                    {
                        RewardMovieErrorCallback?.Invoke();
                        RewardMovieFinalCallback?.Invoke();
                        RewardMovieErrorCallback = null;
                        RewardMovieFinalCallback = null;
                    }
                    yield break;
                }
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // After the load, one more frame passes and IsLoaded is checked again before Show. If
            // it turned false, the coroutine ends with no callback.
            yield return null;
            if (m_AdMobRewardMovie.IsLoaded())
            {
                m_AdMobRewardMovie.Show();
            }
        }

        /// <summary>
        /// インタースティシャル広告の再生
        /// </summary>
        public void OnShowAdMobInterstitial()
        {
            StartCoroutine(ShowAdMobInterstitial());
        }

        /// <summary>
        /// インタースティシャル広告を再生する
        /// </summary>
        /// <returns>The ad mob interstitial.</returns>
        private IEnumerator ShowAdMobInterstitial()
        {
            if (SystemUtility.IsEditor)
            {
                Debug.Log("OnShowAdMobInterstitial");
                // In the editor the close handler is called directly. It logs and starts a new
                // interstitial request, just as a real close would.
                HandleAdMobInterstitialClosed(null, null);
                yield break;
            }

            yield return null;

            float elapsedTime = 0f;
            // Same polling as the reward movie, with a ten-second limit. A timeout only leaves the
            // loop: nothing is shown and no caller is told.
            if (this.m_AdMobInterstitial.IsLoaded() == false)
            {
                this.RequestAdMobInterstitial();
            }
            while (this.m_AdMobInterstitial.IsLoaded() == false)
            {
                if (elapsedTime > Config.ADMOB_INTERSTITIAL_WAIT_MAXIMUM_TIME)
                {
                    break;
                }
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            if (this.m_AdMobInterstitial.IsLoaded())
            {
                m_AdMobInterstitial.Show();
            }
        }

        /// <summary>
        /// バナー広告を表示する
        /// </summary>
        public void OnShowAdMobBanner()
        {
            // The guards mean that show and hide, which UIManager calls around its overlays, have
            // no effect in the editor or before Start has built the banner.
            if (SystemUtility.IsEditor || m_AdMobBannerView == null) return;
            m_AdMobBannerView.Show();
        }

        /// <summary>
        /// バナー広告を非表示する
        /// </summary>
        public void OnHideAdMobBanner()
        {
            if (SystemUtility.IsEditor || m_AdMobBannerView == null) return;
            m_AdMobBannerView.Hide();
        }
        #endregion
    }
}

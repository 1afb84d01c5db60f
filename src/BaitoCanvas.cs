/*
 * Drives the UI of the in-game screen, switching overlays as the scene's game status changes. The
 * scene maker runs OnInitUI once as a coroutine, then calls the OnInit methods for the ready,
 * pause, return, fever, success, failure, revival and tutorial phases. Most phases load a prefab
 * from ResourceManager, put it under layer4 as the last sibling so it draws on top, and call its
 * OnInitUI; the pause overlay goes under layer1RT instead. Each phase also enables or grays out
 * the pause button. Update shakes the two lower layers after a miss.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Sound;
using Brimelin.Manager.Data;
using Brimelin.Manager.UI;

// iOS+AOT対応
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    /// <summary>
    /// Takes the delegate type and stores nothing, so the attribute has meaning only through being
    /// present on a method.
    /// </summary>
    public MonoPInvokeCallbackAttribute(System.Type type)
    {
    }
}

/// <summary>
/// Fields under the Controller and Layer headers are assigned in the Inspector, while uiAnim is
/// fetched in OnInitUI and must be set before OnClickPauseButton plays an animation.
/// </summary>
public class BaitoCanvas : MonoBehaviour
{
    // ゲーム画面に関連するUI(ゲーム画面において連続でタップし続けた時に、
    // もし、同じイベントが走ったらパラメータがリセットされるのみで、破綻する。)

    /// <summary>
    /// アニメーションコンポーネント(当該ゲームシーンにて2つしか存在はしない予定)
    /// </summary>
    Animation uiAnim;

    [Header("Controller")]

    /// <summary>
    /// 目標金額UIのメインフレーム
    /// </summary>
    public BaitoTargetPriceUI baitoTargetPriceUI;

    /// <summary>
    /// 雫作成フレーム
    /// </summary>
    public BaitoDropMakerUI dropMakerUI;

    /// <summary>
    /// 餡の(複数の)スプライト画像を作成するフレーム
    /// </summary>
    public BaitoEffectMakerUI effectMakerUI;

    /// <summary>
    /// レーン
    /// </summary>
    public BaitoLaneUI laneUI;

    public BaitoFeverUI feverUI;

    /// <summary>
    /// ゲームシーンにおける上部フレーム
    /// </summary>
    public BaitoHeaderUI headerUI;

    /// <summary>
    /// のれんフレーム
    /// </summary>
    [SerializeField]
    BaitoNorenUI norenUI;

    [Header("Layer")]

    /// <summary>
    /// 第1層(雫と割れた雫エフェクトはここに表示される。)
    /// 
    /// あんこが半分に割れるエフェクトはとても重いのでUIの下層に配置する(レーンよりも下層に配置する)
    /// 
    /// </summary>
    [SerializeField]
    RectTransform layer1RT;

    /// <summary>
    /// 第2層(レーンのみ)
    /// 
    /// レーンの細かい縁取りはとても重いのでここに表示させる。
    /// 
    /// </summary>
    [SerializeField]
    RectTransform layer2RT;

    /// <summary>
    /// 第4層(最上層)
    /// 
    /// 当該ゲームシーンがポーズ中の場合、店主がメニューを閉じている画像等
    /// 
    /// </summary>
    public Transform layer4;

    [Header("PauseButton")]

    /// <summary>
    /// グレースケールマテリアル(ポーズボタンの有効/無効切替時に使用する。)
    /// </summary>
    [SerializeField]
    Material grayScaleMat;

    /// <summary>
    /// ポーズボタン
    /// </summary>
    [SerializeField]
    Button pauseButton;

    [Header("UI For Tutorial")]

    /// <summary>
    /// レーン領域のRectTransform
    /// チュートリアルのみ使用する。
    /// </summary>
    public RectTransform laneFieldRTf;

    /// <summary>
    /// 目標金額領域のRectTransform
    /// チュートリアルのみ使用する。
    /// </summary>
    public RectTransform targetPriceBoardRtf;

    /// <summary>
    /// Holds the failure overlay created by OnInitFailureUI, so that OnInitRevivalReadyUI or
    /// OnClearASSObjUI can destroy it later.
    /// </summary>
    [HideInInspector]
    public BaitoFailureUI failureUI;

    /// <summary>
    /// 成功時リザルトUIの一時領域
    /// </summary>
    GameObject ResultSuccessUIObj = null;

    /// <summary>
    /// ポーズUIの一時領域
    /// </summary>
    GameObject pauseUIObj = null;

    /// <summary>
    /// チュートリアル時に雫がこけるフラグ
    /// チュートリアル完了後にここを削除するのは止めておこう
    /// </summary>
    bool isDropFalledByTutorial = false;

    /// <summary>
    /// Set by OnVibrationScreenByMiss and cleared by Update once vibrationTime has passed; while it
    /// is true, Update moves both lower layers every frame.
    /// </summary>
    bool isVibrationScreen = false;

    /// <summary>
    /// ドロップの画面揺らしの経過時間
    /// </summary>
    float vibrationDeltaTime = 0f;

    /// <summary>
    /// 画面が揺れる強度
    /// </summary>
    float vibrationPower = 0f;

    /// <summary>
    /// 画面揺すりの持続時間
    /// </summary>
    const float vibrationTime = 0.75f;

    private void Update()
    {
        if (isVibrationScreen)
        {
            vibrationDeltaTime += Time.deltaTime;
            if (vibrationDeltaTime >= vibrationTime)
            {
                // Both layers are put back at zero offset before stopping, so the screen does not
                // stay displaced by the last random offset.
                isVibrationScreen = false;
                layer1RT.anchoredPosition = Vector2.zero;
                layer2RT.anchoredPosition = Vector2.zero;
                return;
            }
            // 揺れ幅を減衰
            float power = Mathf.Lerp(vibrationPower, 0f, vibrationDeltaTime / vibrationTime);
            // The amplitude falls linearly from vibrationPower to zero: with 62.1 and 0.375 s
            // elapsed, power is about 31.05, so each axis gets a random offset in [-31.05, 31.05]
            // this frame.
            var x = Vector3.right * Random.Range(-power, power);
            var y = Vector3.up * Random.Range(-power, power);
            // Both layers get the same offset, so drops on layer1 stay aligned with the lanes on
            // layer2.
            layer2RT.anchoredPosition = x + y;
            layer1RT.anchoredPosition = x + y;
        }
    }


    /// <summary>
    /// ゲーム開始時のUIの添付を行う。
    /// 
    /// 当該メソッドの呼称箇所 : baitoSceneMaker.cs
    /// 当該メソッドを呼び出す条件 : ①ゲームシーン初期なのでコールバック作成内容が多くパフォーマンスが懸念される。
    /// </summary>
    public System.Collections.IEnumerator OnInitUI()
    {
        // The Animation component is looked up once and then reused by OnClickPauseButton.
        if (uiAnim == null)
        {
            uiAnim = GetComponent<Animation>();
        }
        // Yielding the nested enumerators makes the coroutine wait for the drop and effect frames
        // to finish their setup before the remaining frames, which are set up synchronously.
        yield return dropMakerUI.OnInitUI(); // ドロップ生成フレームの初期設定を行う。
        yield return effectMakerUI.OnInitUI(); // 餡の(複数の)スプライト画像を作成するフレームの初期設定を行う。
        baitoTargetPriceUI.OnInitUI(); // 上部フレームの初期設定を行う。
        laneUI.OnInitUI();
        feverUI.OnInitUI();
        // The shop name is read from the latest saved baito data, so that data must be loaded
        // before this coroutine runs.
        norenUI.OnSetStoreName(DataManager.LatestBaitoData.CurrentStore.storeName);
    }

    public void OnClearASSObjUI()
    {
        if (ResultSuccessUIObj != null)
        {
            Destroy(ResultSuccessUIObj);
        }

        // Both checks use Unity's overloaded null test, so a failure overlay that
        // OnInitRevivalReadyUI has already destroyed is skipped.
        if (failureUI != null && failureUI.gameObject)
        {
            Destroy(failureUI.gameObject);
        }
    }

    /// <summary>
    /// ゲーム画面が操作不能になっている場合に、
    /// もう一度、画面の初期UIにする(top層まで回収する。)
    /// </summary>
    public void OnInitGamingUI()
    {
        // Passing false makes the pause button interactable again and removes the grayscale
        // material.
        OnSwitchPauseButtonGrayScale(false);
        headerUI.OnInitDefaultUI();
    }

    /// <summary>
    /// 開店準備時のUIを表示する処理
    /// </summary>
    public void OnInitReadyUI()
    {
        // Passing true grays out the pause button and blocks it while the ready overlay is shown.
        OnSwitchPauseButtonGrayScale(true);
        // UIを表示する
        GameObject readyUI = Instantiate(ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_BAITO,"BaitoReadyUI"),layer4,false);
        readyUI.transform.SetAsLastSibling();

        readyUI.GetComponent<BaitoReadyUI>().OnInitUI();

        // OnInitTutorialUI has already started the drops falling and set this flag, so the ready
        // phase starts them only when no tutorial ran.
        if (isDropFalledByTutorial == false)
        {
            dropMakerUI.OnStartAllDropFalling();
        }
    }

    /// <summary>
    /// ゲーム画面にてポーズボタンがプッシュされた時の処理
    /// </summary>
    public void OnInitPauseUI()
    {
        laneUI.OnSwitchPause(true);

        var pauseUIPrefab = ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_BAITO, "BaitoPauseUI");
        // The pause overlay is parented to layer1RT rather than layer4, so it moves together with
        // that layer when the layer is reordered below.
        pauseUIObj = Instantiate(pauseUIPrefab, layer1RT, false);
        pauseUIObj.transform.SetAsLastSibling();

        pauseUIObj.GetComponent<BaitoPauseUI>().OnInitUI();

        // ポーズ時にボタン等を押させないような設定を行う。
        layer1RT.SetAsLastSibling();
        // Moving the drop maker frame to first sibling draws it beneath its siblings while the
        // game is paused.
        dropMakerUI.transform.SetAsFirstSibling();

    }
    
    /// <summary>
    /// ゲーム画面のポーズからの戻り処理
    /// </summary>
    public void OnInitReturnUI()
    {
        laneUI.OnSwitchPause(false);
        OnSwitchPauseButtonGrayScale(true);
        
        if (pauseUIObj != null)
        {
            Destroy(pauseUIObj);
        }

        // Sends layer1RT back to first sibling, which undoes the reorder made in OnInitPauseUI so
        // the layer draws beneath the others again.
        layer1RT.SetAsFirstSibling();

        // The return countdown reuses the BaitoReadyUI prefab, but unlike OnInitReadyUI it does
        // not restart the drops.
        GameObject returnUI = Instantiate(ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_BAITO, "BaitoReadyUI"), layer4, false);
        returnUI.transform.SetAsLastSibling();

        returnUI.GetComponent<BaitoReadyUI>().OnInitUI();
    }

    /// <summary>
    /// フィーバーゲージが溜まっている時の処理を呼び出す。
    /// </summary>
    public void OnInitFeverUI()
    {
        OnSwitchPauseButtonGrayScale(true);
        feverUI.OnStartFever();
        headerUI.OnInitFeverUI();
    }

    /// <summary>
    /// 全部正解時の時はペナルティは生じない。
    /// </summary>
    public void OnInitSuccessAnimationUI()
    {
        // Resets the fever frame through its OnInitUI before the success animation, then hides the
        // split-drop effects.
        feverUI.OnInitUI();
        OnSwitchPauseButtonGrayScale(true);
        effectMakerUI.OnHideAllSplitDrop();
    }

    public void OnInitResultSuccessUI()
    {
        var successUIPrefab = ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_BAITO,"BaitoResultSuccessUI");
        // The reference is kept so that OnClearASSObjUI can destroy this overlay.
        ResultSuccessUIObj = Instantiate(successUIPrefab,layer4, false);
        ResultSuccessUIObj.transform.SetAsLastSibling();

        ResultSuccessUIObj.GetComponent<BaitoResultSuccessUI>().OnInitUI();
    }

    /// <summary>
    /// 失敗時の処理
    /// </summary>
    public void OnInitFailureUI()
    {
        OnSwitchPauseButtonGrayScale(true);
        effectMakerUI.OnHideAllSplitDrop();

        var failureUIPrefab = ResourceManager.OnLoadResurce<GameObject>(
            ResourceManager.ResurceEnum.UI_BAITO, "BaitoFailureUI");
        var failureUIObj = Instantiate(failureUIPrefab, layer4, false);
        failureUIObj.transform.SetAsLastSibling();
        failureUI = failureUIObj.GetComponent<BaitoFailureUI>();
        failureUI.OnInitUI();
    }

    /// <summary>
    /// 失敗状態から回復させる時の処理を行う。
    /// </summary>
    public void OnInitRevivalReadyUI()
    {
        // Lane state is restored first, then the ready overlay is shown on top, and the failure
        // overlay is removed last.
        laneUI.OnInitRevival();
        OnSwitchPauseButtonGrayScale(true);

        // UIを表示する
        GameObject readyUI = Instantiate(ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_BAITO, "BaitoReadyUI"), layer4, false);
        readyUI.transform.SetAsLastSibling();

        readyUI.GetComponent<BaitoReadyUI>().OnInitUI();

        if (failureUI != null && failureUI.gameObject)
        {
            Destroy(failureUI.gameObject);
        }

    }


    /// <summary>
    /// チュートリアル実行時のUIの表示
    /// </summary>
    public void OnInitTutorialUI()
    {
        OnSwitchPauseButtonGrayScale(true);

        // The callback handed to UIManager switches the scene status to READY_ANIMATION, which
        // leads from the tutorial into the ready phase.
        UIManager.I.OnInitTutorialUI(layer4, () =>
        {
            // チュートリアルからゲーム開始準備アニメーションへ移行
            BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.READY_ANIMATION);
        });

        // リザルト中で雫が表示されるようになるのはキモいのでちゃんとゲームステータスに即したタイミングで回復させる必要がある。
        dropMakerUI.OnStartAllDropFalling();


        // チュートリアルでは雫がこける勇姿を見せたい
        isDropFalledByTutorial = true;

    }

    /// <summary>
    /// Passing true disables the pause button and applies grayScaleMat; passing false enables it
    /// and clears the material, so the flag means grayed out, not enabled.
    /// </summary>
    public void OnSwitchPauseButtonGrayScale(bool isEnable)
    { 
        // もし有効化された場合は無効にする、もし無効化されたらグレースケールマテリアルをnullにする
        pauseButton.interactable = !isEnable;
        pauseButton.image.material = isEnable ? grayScaleMat : null;
    }

    //======================================================
    // ミスした時に画面を揺らす
    //======================================================

    public void OnVibrationScreenByMiss()
    {
        vibrationDeltaTime = 0f;
        // Each miss restarts the shake at full strength with elapsed time reset to zero, so
        // repeated misses extend the shake rather than add to its amplitude.
        vibrationPower = 62.1f;
        isVibrationScreen = true;
    }


    //=====================================================
    // 以下、ボタンにアタッチされているメソッド
    //=====================================================

    /// <summary>
    /// ポーズボタンがプッシュされた時の処理
    /// </summary>
    public void OnClickPauseButton()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

        // Only GAMING and GAME_PAUSE react here; in any other status the click plays the button
        // sound and does nothing else.
        switch (BaitoSceneMaker.I.CurrentGameStatus)
        {
            case BaitoSceneMaker.GameStatusEnum.GAMING:

                uiAnim.Play("ClickPauseButton");
                // A press during play requests GAME_PAUSE and a press while paused requests
                // RETURN_GAMING, so the one button toggles between the two.
                BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.GAME_PAUSE);

                break;
            case BaitoSceneMaker.GameStatusEnum.GAME_PAUSE:

                uiAnim.Play("ClickPauseButton");
                BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.RETURN_GAMING);

                break;
        }
    }




}

/*
 * Runs the lane in the part-time game, where a character drifts left toward an enemy and is pushed
 * right by cleared drops. Each frame Update scrolls the lane texture. In GAMING or GAMING_FEVER it
 * moves the character by a steady drift plus decaying forward and backward impulses, and raises
 * Speed once play time passes a threshold that depends on the store. Past the right edge the
 * character moves into a meter balloon that shows the distance beyond the lane. Reaching the left
 * edge either bounces the character back or switches the game to RESULT_FAILURE. OnInitUI must run
 * first because it creates the character controller every update uses, and OnInitRevival restarts
 * play after a failure.
 */
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

public class BaitoLaneUI : MonoBehaviour 
{
	[SerializeField] private RawImage laneRawImage;

	public RectTransform runCharaParentRTf;

	[Header("Enemy")]
	[SerializeField] private RectTransform enemyRTf;
	[SerializeField] private Animation enemyAnim;

	//ミスした時の倍率をMeterUI用に用意してやる
	[HideInInspector] public float Speed = 1f;

	//一応ここにスケールをまとめておいてやる
	private readonly float laneCharaScale = 0.225f;

	/// <summary>
	/// Lane x range in anchored units; the character is drawn clamped to 150..1142.
	/// </summary>
	private readonly float laneHorizontalMin = 150f;
	private readonly float laneHorizontalMax = 1142f;

	/// <summary>
	/// Equals max minus min, 992; it scales the drift rate and the miss penalty.
	/// </summary>
	private readonly float laneHorizontalSpan = (1142f - 150f);
	/// <summary>
	/// SoundPitchUpdate raises the BGM pitch while the character is at or left of this x.
	/// </summary>
	public readonly float hazardousLaneArea = 398f;

	//MeterがUI化したか否かのチェック用判定
	private bool isCurrentScreenOvered = true;
	/// <summary>
	/// Created in OnInitUI.
	/// </summary>
	private CharaUI laneCharaUICtrl;

	//多少の誤差を生む用の判定
	private float charaPosX;

	/// <summary>
	/// UV x offset of the lane texture, kept in [0, 1].
	/// </summary>
	private float laneRectX = 0f;

	//走るキャラが少し走ったときのインクリメンタル
	private float addRunCharaForwardValue = 0f;
	//倒すか否か
	private bool isDeadEnabled = false;

	////メーターUI系
	[Header("MeterUI")]
	[SerializeField] private Transform meterBalloonParent;

	//吹き出し部分
	[SerializeField] private Animation meterBalloonUIAnim;
	[SerializeField] private Text meterText;

	//敵の移動減少量　**オプションで変化するための変数です参照する場合は取り扱い注意
	private float addRunCharaBackwardValue = 0f;
	/// <summary>
	/// Play time after which Speed starts rising; OnInitUI sets it and OnInitRevival pushes it
	/// later.
	/// </summary>
	private float startSpeedUpGamingTime = 0f;

	//ここから下はポーズ系
	private float enemyAnimTime;

	private void Update()
	{
		//再開ボタンによる途中参戦部分
		if (BaitoSceneMaker.I.CurrentGameStatus != BaitoSceneMaker.GameStatusEnum.RESULT_FAILURE &&
			BaitoSceneMaker.I.CurrentGameStatus != BaitoSceneMaker.GameStatusEnum.SWITCH_GAME_EVENT_TO_HOME &&
			BaitoSceneMaker.I.CurrentGameStatus != BaitoSceneMaker.GameStatusEnum.GAME_PAUSE)
		{
			// The lane keeps scrolling in every status other than these three, including fever and
			// revival.
			LaneMoveUpdate();
		}

		if (BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING)
		{
			//最後に判別させておくれ
			SoundPitchUpdate();

			// Backward runs before forward each frame, and both change CharaRTfPosX.
			RunCharaBackwardUpdate();   //マイナス部分
			RunCharaForwardUpdate();    //プラス部分

			SpeedRatioUpdate();
		}
		else if(BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
		{
			//落ちる処理が無効化されるから常に0にしておく
			addRunCharaBackwardValue = 0f;

			RunCharaBackwardUpdate();   //マイナス部分
			RunCharaForwardUpdate();    //プラス部分

			SpeedRatioUpdate();
		}
	}

	#region properties

	public float CharaRTfPosX
	{
		// The getter returns the unclamped value, so positions past 1142 still count for the meter
		// while the drawn position is clamped; e.g. 1200 is drawn at 1142 and measured as 58.
		get => charaPosX;
		set
		{
			charaPosX = value;

			var curTarget = (charaPosX > laneHorizontalMax) ? laneHorizontalMax : charaPosX;
			curTarget = (curTarget < laneHorizontalMin) ? laneHorizontalMin : curTarget;
			runCharaParentRTf.anchoredPosition = (Vector2.right * curTarget) +
												 (Vector2.up * 33);
		}
	}

	#endregion

	/// <summary>
	/// レーンの移動
	/// </summary>
	private void LaneMoveUpdate()
	{
		laneRectX += Time.deltaTime * Speed;
		if (laneRectX > 1f)
		{
			laneRectX = (laneRectX - 1f);
		}

		// The width of 11.5 tiles the texture across the lane; the offset only shifts it.
		laneRawImage.uvRect = new Rect(laneRectX, 0f, 11.5f, 1f);
	}

	/// <summary>
	/// キャラが歩いている処理
	/// </summary>
	private void RunCharaForwardUpdate()
	{
		if (addRunCharaForwardValue > 0f)
		{
			// Playback is doubled while a forward push is active.
			laneCharaUICtrl.OnSetAnimLoopSpeed(CharaUI.CharaAnimEnum.RUN_LOOP, Speed * 2);

			// Moves a deltaTime fraction of what remains, so the push decays and adds up to
			// roughly the amount queued; e.g. one drop's 10 moves about 0.17 in a 60 fps frame.
			var toValue = addRunCharaForwardValue * Time.deltaTime;
			addRunCharaForwardValue -= toValue;

			CharaRTfPosX += toValue;

			var isOver = (CharaRTfPosX > laneHorizontalMax);
			SwitchCharaOverScreen(isOver);

			if (isCurrentScreenOvered == true)
			{
				// The meter reads the distance past the right edge.
				SetMeterValueUI(CharaRTfPosX - laneHorizontalMax);
			}
		}
		else
		{
			laneCharaUICtrl.OnSetAnimLoopSpeed(CharaUI.CharaAnimEnum.RUN_LOOP, Speed);
		}
	}

	/// <summary>
	/// キャラがコケ始める処理
	/// </summary>
	private void RunCharaBackwardUpdate()
	{
		//割合
		var tempRatio = Mathf.Lerp(0f, 1f, ((CharaRTfPosX - laneHorizontalMin) / laneHorizontalSpan));

		//位置によって24秒～9秒でレーン幅分落ちるように調整
		var subtractValue = (Time.deltaTime /
							 Mathf.Lerp(24f, 9f, tempRatio) *
							 laneHorizontalSpan * Speed);

		// The drift above takes 24 s to cross the lane at the left edge and 9 s at the right,
		// scaled by Speed; e.g. at x 646 the ratio is 0.5, giving 16.5 s, or about 60 units per
		// second. A pending miss penalty is added on top and decays the same way as the forward
		// push.
		if (addRunCharaBackwardValue > 0f)
		{
			var toValue = (addRunCharaBackwardValue * Time.deltaTime);
			addRunCharaBackwardValue -= toValue;
			subtractValue += toValue;
		}

		CharaRTfPosX -= subtractValue;

		//最低値に達してしまうと判定
		if (CharaRTfPosX <= laneHorizontalMin)
		{
			// With death off, as in the tutorial, or during fever, the character bounces: the
			// penalty is cleared, a forward push of 60 is queued and the position is clamped to
			// the edge.
			if (isDeadEnabled == false || BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
			{
				addRunCharaBackwardValue = 0f;
				addRunCharaForwardValue += 60f;
				CharaRTfPosX = laneHorizontalMin;
			}
			else
			{
				//表示系
				InitFailureUI();
			}
		}
	}

	/// <summary>
	/// 比率による加算減算
	/// </summary>
	public void SpeedRatioUpdate()
	{
		// Speed grows linearly after the threshold, e.g. a threshold of 180 and a GamingTime of
		// 270 give 1.5; before the threshold it stays at 1.
		if (startSpeedUpGamingTime <= DataManager.LatestBaitoData.GamingTime)
		{
			Speed = 1f + (DataManager.LatestBaitoData.GamingTime - startSpeedUpGamingTime) / startSpeedUpGamingTime;
		}
		else
		{
			Speed = 1f;
		}

		//敵も高速化してやる
		enemyAnim["LaneEnemyMove"].speed = Speed;
	}

	/// <summary>
	/// サウンドのピッチ上昇
	/// </summary>
	public void SoundPitchUpdate()
	{
		//ハンデの部分
		if (CharaRTfPosX <= hazardousLaneArea)
		{
			SoundManager.I.OnChangeBGMPitch(1.25f);
		}
		else
		{
			SoundManager.I.OnChangeBGMPitch(1f);
		}
	}

	#region disposable

	/// <summary>
	/// UIの初期化
	/// </summary>
	public void OnInitUI()
	{
		//チュートリアル中は倒れるか否かを保存値で判定
		if(DataManager.LatestBaitoData.CurrentCityIndex == 1 && DataManager.LatestBaitoData.CurrentStore.StoreIndex <= 1)
		{
			// In city 1 with StoreIndex of 1 or less, death depends on the saved tutorial flag; in
			// every other store it is on.
			isDeadEnabled = DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION);
		}
		else
		{
			isDeadEnabled = true;
		}
		
		float tempRatio = 0f;

		//高速化開始を速くする
		if(DataManager.LatestBaitoData.CurrentStore.gameRate >= 4)
		{
			// gameRate 4 maps to 0 and 10 maps to 1; Lerp clamps, so higher rates also give 150 s
			// and rates below 4 keep 180 s. For example, rate 7 gives 0.5 and so 165 s.
			tempRatio = ((DataManager.LatestBaitoData.CurrentStore.gameRate - 4f) / 6f);
		}

		startSpeedUpGamingTime = Mathf.Lerp(180f, 150f, tempRatio);

		//キャラの大きさ調整
		runCharaParentRTf.transform.localScale = Vector3.one * laneCharaScale;

		//初期位置
		CharaRTfPosX = (laneHorizontalMax + laneHorizontalMin) / 2f;

		//キャラを出す部分
		var charaPrefab = ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_CHARACTER, "chara_multi_ui_1");
		var charaRTf = GameObject.Instantiate(charaPrefab, runCharaParentRTf.transform, false).GetComponent<RectTransform>();

		laneCharaUICtrl = charaRTf.GetComponent<CharaUI>();

		// isCurrentScreenOvered starts as true, so this call is not skipped: it runs the
		// back-to-lane branch for the new character and plays MeterBalloonOut.
		SwitchCharaOverScreen(false);
		laneCharaUICtrl.OnSwitchAnim(CharaUI.CharaAnimEnum.RUN_LOOP);

		// The balloon starts hidden at zero scale.
		meterBalloonParent.localScale = Vector3.zero;
	}

	/// <summary>
	/// ポーズ時の切り替え
	/// </summary>
	/// <param name="isEnabled"></param>
	public void OnSwitchPause(bool isEnabled)
	{
		if(isEnabled == true)
		{
			// Stop rewinds the clip, so its time is saved first and restored after Play on resume.
			enemyAnimTime = enemyAnim["LaneEnemyMove"].time;

			enemyAnim.Stop("LaneEnemyMove");
			laneCharaUICtrl.OnSwitchAnim(CharaUI.CharaAnimEnum.RUN_PAUSE);
		}
		else
		{
			enemyAnim.Play("LaneEnemyMove");
			enemyAnim["LaneEnemyMove"].time = enemyAnimTime;
			laneCharaUICtrl.OnSwitchAnim(CharaUI.CharaAnimEnum.RUN_RESTART);
		}
	}

	#endregion

	#region OnEvents

	/// <summary>
	/// indexが１個目消えたタイミングで実行
	/// </summary>
	public void OnAddFowardRunCharaByOneDrop()
	{
		// Each call queues 10 units of forward push, which later frames spend.
		addRunCharaForwardValue += 10f;
	}

	/// <summary>
	/// ミスしたとき呼ばれる
	/// </summary>
	public void OnAddBackwardRunCharaByMissTouch()
	{
		if(BaitoSceneMaker.I.CurrentGameStatus != BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
		{
			// Each miss outside fever queues 99.2 units, a tenth of the lane, of extra backward
			// movement.
			addRunCharaBackwardValue += (laneHorizontalSpan / 10f);
		}
	}

	/// <summary>
	/// 復活をしたときの初期化
	/// </summary>
	public void OnInitRevival()
	{
		// Pending impulses are cleared so the revived character starts without carried-over
		// motion.
		addRunCharaBackwardValue = 0f;
		addRunCharaForwardValue = 0f;

		float tempRatio = 0f;
		//高速化開始を速くする
		if (DataManager.LatestBaitoData.CurrentStore.gameRate >= 4)
		{
			tempRatio = ((DataManager.LatestBaitoData.CurrentStore.gameRate - 4f) / 6f);
		}

		//高速化再開を遅くする
		startSpeedUpGamingTime = (DataManager.LatestBaitoData.GamingTime +
								  Mathf.Lerp(180f, 150f, tempRatio));

		// Revives at the right edge, where drift is slowest.
		CharaRTfPosX = laneHorizontalMax;

		var anim = enemyRTf.GetComponent<Animation>();
		// Restarts the enemy animation that InitFailureUI stopped.
		anim.Play("LaneEnemyMove");

		laneCharaUICtrl.OnSwitchAnim(CharaUI.CharaAnimEnum.RUN_LOOP);
	}

	/// <summary>
	/// キャラが倒れ、ゲームオーバー
	/// </summary>
	private void InitFailureUI()
	{
		CharaRTfPosX = laneHorizontalMin;

		laneCharaUICtrl.OnSwitchAnim(CharaUI.CharaAnimEnum.KNOCK_OUT);

		var anim = enemyRTf.GetComponent<Animation>();
		anim.Stop();

		//初期化
		enemyRTf.anchoredPosition = (Vector2.right * 102f) + (Vector2.up * 40f);
		enemyRTf.sizeDelta = Vector2.one * 95f;
		enemyRTf.localScale = Vector3.one;

		// In this status Update no longer scrolls the lane or moves the character.
		BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.RESULT_FAILURE);
	}

	#endregion

	#region ScreenSwitch

	/// <summary>
	/// バイト中のキャラを吹き出し内に切り替える
	/// </summary>
	/// <param name="isScreenOver"></param>
	private void SwitchCharaOverScreen(bool isScreenOver)
	{
		//判定が変化していない時、何もしない
		if (isCurrentScreenOvered == isScreenOver)
			return;

		// Reached only when the state actually changes, so each crossing of the edge plays its
		// balloon animation once.
		var charaRTf = laneCharaUICtrl.GetComponent<RectTransform>();

		if (isScreenOver == true)
		{
			// The character is reparented keeping its local values, drawn first among the
			// balloon's children, shrunk to 0.4 and centred.
			charaRTf.SetParent(meterBalloonParent, false);
			charaRTf.SetAsFirstSibling();
			charaRTf.transform.localScale = Vector3.one * 0.4f;

			charaRTf.anchorMin = Vector2.one * 0.5f;
			charaRTf.anchorMax = Vector2.one * 0.5f;
			charaRTf.pivot = Vector2.one * 0.5f;

			charaRTf.anchoredPosition = Vector2.zero;

			//アニメーションの再生
			meterBalloonUIAnim.Play("MeterBalloonIn");
		}
		else
		{
			charaRTf.SetParent(runCharaParentRTf, false);
			charaRTf.transform.localScale = Vector3.one;

			// Back on the lane it is anchored to the parent's top-left at scale 1, and the
			// parent's position carries CharaRTfPosX.
			charaRTf.anchorMin = Vector2.up;
			charaRTf.anchorMax = Vector2.up;
			charaRTf.pivot = Vector2.one * 0.5f;

			charaRTf.anchoredPosition = Vector2.zero;

			//アニメーションを止めておく
			if (meterBalloonUIAnim.IsPlaying("MeterBalloonLoop"))
			{
				meterBalloonUIAnim.Stop("MeterBalloonLoop");
			}
			meterBalloonUIAnim.Play("MeterBalloonOut");
		}

		//判定を切り替えておく
		isCurrentScreenOvered = isScreenOver;
	}

	/// <summary>
	/// Meterの計算して、UIにスコア部分を表示して
	/// </summary>
	private void SetMeterValueUI(float meter)
	{
		//Uiに反映させる
		meterText.text = (int)meter + "m";

		//最大値が更新される度に記録させておく
		if (DataManager.LatestBaitoData.ForwardMeterMax < meter)
		{
			// Records the best distance in unrounded units, while the text above truncates it to
			// whole metres.
			DataManager.LatestBaitoData.ForwardMeterMax = meter;
		}
	}

	#endregion

	#region animationEvents
	/// <summary>
	/// 残りの数によって、ループさせるか否か
	/// </summary>
	public void OnAnimMeterBalloonInCmpEvent()
	{
		// Animation-event handler: the loop starts only if the character is still beyond the edge
		// when the In clip finishes.
		if (isCurrentScreenOvered == true)
		{
			meterBalloonUIAnim.Play("MeterBalloonLoop");
		}
	}
	#endregion
}

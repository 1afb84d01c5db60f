/*
 * Drives the combo and fever display during the part-time game. Once OnInitUI has run, Update
 * scrolls a RawImage background every frame. In GAMING it counts down the combo window and eases
 * the fever gauge toward FeverFixFillAmount; in GAMING_FEVER it counts down the fever time and
 * asks the drop maker to swap in special drops at intervals. OnSetFeverByComboCount is the entry
 * point for combo changes: it refills the window, sets the gauge target and switches status to
 * GAMING_FEVER at FeverJudgeComboCount. OnStartFever and EndFever swap textures, scroll speed and
 * animations at either end, and a miss or an expired window resets the threshold through
 * InitFeverParam.
 */
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バイト時のフィーバーUI
/// </summary>
public class BaitoFeverUI : MonoBehaviour
{
	private Animation uiAnim;

	[SerializeField] private Image comboGuageImage;

	[SerializeField] private Texture defaultTexture;
	[SerializeField] private Sprite universeSprite;

	private RawImage rawImage;

	private Image feverGuageImage;
	private RectTransform feverCircleRTf;
	private RectTransform feverFlareRTf;

	private Animation angelAnim;

	/// <summary>
	/// UV scroll rate per second: -0.1 normally and -0.3 during fever.
	/// </summary>
	private float bkgSpeed = -0.1f;

	//コンボ数制限判定
	private float comboJudgeRestTime = Config.BAITO_DROP_COMBO_TIME_JUDGE_SEC;
	//背景スクロール数
	private float rectHori = -1f;
	private float rectVert = -1f;

	private float feveringRestTime = Config.FEVERING_TIME_SEC;
	private bool isInited = false;

	/// <summary>
	/// Combo count at which the next fever starts. InitFeverParam sets it FEVER_START_COMBO_COUNT
	/// above its base, and during fever it is kept that far above the current combo.
	/// </summary>
	[HideInInspector] public int FeverJudgeComboCount;
	/// <summary>
	/// Target between 0 and 1 that FeverCheckUpdate eases the fever gauge toward.
	/// </summary>
	[HideInInspector]public float FeverFixFillAmount;

	//FlareのInAnimが特殊なので判定を待つ
	private bool isFeverFlareReady = false;
	//スペドロのRect切り替えまでの時間
	private float replaceSpecialDropRectTime = 0f;

	//回転を行うかの判定
	public enum RepeatEnum
	{
		STOP,
		UP_LEFT,
		UP_RIGHT,
		DOWN_LEFT,
		DOWN_RIGHT,
	}

	private void Update()
	{
		// Before OnInitUI the cached components are null, so nothing runs.
		if (isInited == false)
		{
			return;
		}

		// Scrolling runs in every status, including pause and failure.
		RectHorizontalUpdate();
		RectVerticalUpdate();

		if (BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING)
		{
			FeverCheckUpdate();
		}
		else if (BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
		{
			FeveringUpdate();
		}
	}

	#region properties

	private float ComboJudgeRestTime
	{
		get => comboJudgeRestTime;
		set
		{
			comboJudgeRestTime = value;
			// Lerp clamps the ratio, so the combo gauge shows the remaining window from 0 to 1;
			// e.g. half the judge time left shows half full.
			comboGuageImage.fillAmount = Mathf.Lerp(0f, 1f, (comboJudgeRestTime / Config.BAITO_DROP_COMBO_TIME_JUDGE_SEC));
		}
	}

	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	public void OnInitUI()
	{
		// Component lookups and animation layer setup happen only on the first call; later calls
		// only reset state.
		if (isInited == false)
		{
			uiAnim = GetComponent<Animation>();
			rawImage = GetComponent<RawImage>();

			//bkg関連
			feverGuageImage = transform.GetChild(0).GetComponent<Image>();
			feverCircleRTf = feverGuageImage.transform.GetComponent<RectTransform>();

			feverFlareRTf = feverCircleRTf.transform.GetChild(0).GetComponent<RectTransform>();

			angelAnim = transform.GetChild(1).GetComponent<Animation>();

			//アニメーションの優先順位
			uiAnim["MissTouchBkgEffect"].layer = 0;

			uiAnim["FeverIn"].layer = 1;
			uiAnim["FeverOut"].layer = 1;
		}

		feverGuageImage.fillAmount = 0f;

		//変数の初期化
		InitFeverParam();

		isFeverFlareReady = false;
		replaceSpecialDropRectTime = 0f;

		feveringRestTime = Config.FEVERING_TIME_SEC;
		isInited = true;
	}

	/// <summary>
	///フィーバーが発動したとき
	/// </summary>
	public void OnStartFever()
	{
		bkgSpeed = -0.3f;

		rawImage.texture = universeSprite.texture;

		// Resetting replaceSpecialDropRectTime to 0 makes the first special-drop swap happen on
		// the first fever frame.
		feveringRestTime = Config.FEVERING_TIME_SEC;
		isFeverFlareReady = false;
		replaceSpecialDropRectTime = 0f;

		uiAnim.Play("FeverIn");

		angelAnim.Play("Angelloop");

		BaitoSceneMaker.I.baitoCanvas.effectMakerUI.baitoPSCtrl.OnSwitchFeverEffectEnable(true);
	}

	/// <summary>
	/// ミスをし、フィーバーゲージをリセットする
	/// </summary>
	public void OnMissTouchEvent()
	{
		InitFeverParam();

		if (uiAnim.IsPlaying("MissTouchBkgEffect"))
		{
			// Stopping first rewinds the clip, so a miss during the effect restarts it from the
			// beginning.
			uiAnim.Stop("MissTouchBkgEffect");
		}

		uiAnim.Play("MissTouchBkgEffect");
	}

	/// <summary>
	/// 現在のコンボ数に見合った超過フィーバーを発生させる
	/// </summary>
	/// <param name="comboCount">コンボ数</param>
	public void OnSetFeverByComboCount(int comboCount)
	{
		switch (BaitoSceneMaker.I.CurrentGameStatus)
		{
			case BaitoSceneMaker.GameStatusEnum.GAMING:

				ComboJudgeRestTime = Config.BAITO_DROP_COMBO_TIME_JUDGE_SEC;

				//上限座標の範囲が30以上で変化しない用に
				var gaugeStartComboCount = (FeverJudgeComboCount - Config.FEVER_START_COMBO_COUNT);
				// Fill is the combos since the last base, over a span of 30, clamped by Lerp. For
				// example, with base 50 (FeverJudgeComboCount = 50 + FEVER_START_COMBO_COUNT),
				// combo 65 gives 15/30 = 0.5.
				FeverFixFillAmount = Mathf.Lerp(0f, 1f, ((comboCount - gaugeStartComboCount) / 30f));

				if (comboCount >= FeverJudgeComboCount)
				{
					BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.GAMING_FEVER);
				}

				break;

			case BaitoSceneMaker.GameStatusEnum.GAMING_FEVER:

				//コンボが増えるほどに超過(30)
				FeverJudgeComboCount = (comboCount + Config.FEVER_START_COMBO_COUNT);

				break;

			default:
				break;
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void InitFeverParam(int currentFeverCount = 0)
	{
		// Zeroing the window also pauses FeverCheckUpdate's countdown until the next combo refills
		// it.
		ComboJudgeRestTime = 0f;
		FeverFixFillAmount = 0f;

		//次のフィーバー条件を満たす
		FeverJudgeComboCount = (currentFeverCount + Config.FEVER_START_COMBO_COUNT);
	}

	/// <summary>
	/// フィーバー時間の終了
	/// </summary>
	private void EndFever()
	{
		bkgSpeed = -0.1f;

		rawImage.texture = defaultTexture;


		uiAnim.Play("FeverOut");

		isFeverFlareReady = false;

		BaitoSceneMaker.I.baitoCanvas.effectMakerUI.baitoPSCtrl.OnSwitchFeverEffectEnable(false);

		BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.GAMING);
	}

	/// <summary>
	/// 背景横スクロール
	/// </summary>
	private void RectHorizontalUpdate()
	{
		// With a negative speed the offset falls, and adding 1 once it passes -1 keeps it in (-1,
		// 0]; e.g. -1.002 becomes -0.002.
		rectHori = (rectHori + (Time.deltaTime * bkgSpeed));

		if (rectHori < -1f)
		{
			rectHori = (rectHori + 1f);
		}

		var tempRect = rawImage.uvRect;
		rawImage.uvRect	= new Rect(rectHori, tempRect.y, tempRect.width, tempRect.height);
	}

	/// <summary>
	/// 背景縦スクロール
	/// </summary>
	private void RectVerticalUpdate()
	{
		rectVert = (rectVert + (Time.deltaTime * bkgSpeed));

		if (rectVert < -1f)
		{
			rectVert = (rectVert + 1f);
		}

		var tempRect = rawImage.uvRect;
		rawImage.uvRect = new Rect(tempRect.x, rectVert, tempRect.width, tempRect.height);
	}

	/// <summary>
	/// フィーバーのための判定
	/// </summary>
	private void FeverCheckUpdate()
	{
		// Counts down only while a window is open. On expiry it plays the combo-down sound once
		// and resets the threshold and gauge target.
		if (ComboJudgeRestTime > 0f)
		{
			ComboJudgeRestTime -= Time.deltaTime;
			if (ComboJudgeRestTime <= 0f)
			{
				SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_COMBO_DOWN, 0f);

				//コンボ上限リセット部分
				InitFeverParam();
			}
		}

		// The gauge rises slowly, at a tenth of a unit per second. When the fill is within one
		// deltaTime below the target, nothing changes.
		if (feverGuageImage.fillAmount + Time.deltaTime < FeverFixFillAmount)
		{
			feverGuageImage.fillAmount += (Time.deltaTime / 10f);
		}
		else
		{
			if (feverGuageImage.fillAmount > FeverFixFillAmount)
			{
				// When the target is zero, the gauge falls at one unit per second and snaps to
				// exactly 0 on the last step instead of going negative.
				if (feverGuageImage.fillAmount > 0f && 0f >= FeverFixFillAmount)
				{
					if (feverGuageImage.fillAmount - Time.deltaTime > FeverFixFillAmount)
					{
						feverGuageImage.fillAmount -= (Time.deltaTime);
					}
					else
					{
						feverGuageImage.fillAmount = 0f;
					}
				}
				else
				{
					// For a positive target below the current fill, the gauge falls by deltaTime
					// with no clamp at the target.
					feverGuageImage.fillAmount -= Time.deltaTime;
				}
			}
		}
	}

	private void FeveringUpdate()
	{
		feveringRestTime -= Time.deltaTime;

		// EndFever switches status back to GAMING, so Update stops calling this method from the
		// next frame.
		if (feveringRestTime <= 0f)
		{
			EndFever();
		}

		if (isFeverFlareReady == true)
		{
			// After FeverFlareInEvent fires, the circle turns at 60 degrees per second and the
			// flare at 120 the opposite way.
			feverCircleRTf.Rotate((Vector3.forward) * Time.deltaTime * 60f, Space.Self);
			feverFlareRTf.Rotate((Vector3.back) * Time.deltaTime * 120f, Space.Self);
		}

		//スペドロ変化
		replaceSpecialDropRectTime -= Time.deltaTime;
		if (replaceSpecialDropRectTime <= 0f)
		{
			// The next swap comes two-thirds of a second later, i.e. 1.5 swaps per second.
			replaceSpecialDropRectTime = (2f / 3f);
			StartCoroutine(BaitoSceneMaker.I.baitoCanvas.dropMakerUI.OnSelectAndReplaceToSpecialDrop());
		}
	}

	/// <summary>
	/// Animation-event handler that lets FeveringUpdate start rotating the circle and flare.
	/// </summary>
	private void FeverFlareInEvent()
	{
		isFeverFlareReady = true;
	}

	/// <summary>
	/// Animation-event handler that stops the angel loop started in OnStartFever.
	/// </summary>
	private void FeverFadeOutCmpEvent()
	{
		angelAnim.Stop("Angelloop");
	}
}

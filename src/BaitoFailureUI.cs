/*
 * Shows the part-time-job failure screen. OnInitUI fills in the run's stats from DataManager and
 * the target-price UI, hides the listed transforms, greys out the buttons and plays FailureIn;
 * that animation's event handler enables the buttons again. The give-up path records the result,
 * logs an analytics event and switches the scene toward home. The revive path spends tea to
 * resume, and without enough tea it offers the purchase screen through a dialog whose every exit
 * path enables the buttons again. OnCallbackIAP only refreshes the tea count after a purchase.
 */
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;
using Brimelin.Manager.ThirdParty;
using Brimelin.Manager.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バイトの失敗UIクラス
/// </summary>
public class BaitoFailureUI : MonoBehaviour
{
	/// <summary>
	/// Fetched lazily in OnInitUI, so OnInitUI must run before either button handler plays an
	/// animation.
	/// </summary>
	private Animation uiAnim;

	//背景のImg
	[SerializeField] private Image backgroundImage;
	[SerializeField] private Image titleImage;

	/// <summary>
	/// Each of these is scaled to zero in OnInitUI before the intro animation plays.
	/// </summary>
	[SerializeField] private Transform[] InitScaleZeroTfList;

	//テキストの部分
	[Header("Text")]
	[SerializeField] private Text comboValueText;
	[SerializeField] private Text forwardValueText;
	[SerializeField] private Text otyaCountText;
	[SerializeField] private Text targetPriceLeftValueText;
	[SerializeField] private Text revivalButtonText;

	[Header("EnableSwitchCotent")]
	[SerializeField] private Material grayScaleMat;
	/// <summary>
	/// SwitchGrayScale disables these buttons and greys them out together.
	/// </summary>
	[SerializeField] private Button[] grayScaleButtonList;


	/// <summary>
	/// UIの初期化
	/// </summary>
	public void OnInitUI()
	{
		if(uiAnim == null)
		{
			uiAnim = GetComponent<Animation>();
		}

		//コンボ数の格納
		comboValueText.text = DataManager.LatestBaitoData.ComboMaxCount + "回";
		//遠くまで行った数の格納
		forwardValueText.text = (int)(DataManager.LatestBaitoData.ForwardMeterMax) + "m";
		//あと少し数の格納表示
		targetPriceLeftValueText.text = "￥" + BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.decreatedTragetPrice.ToString("#,0");

		//お茶保有数の格納表示
		otyaCountText.text = "お茶保有数:" + DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);

		//背景部分を黒くする
		backgroundImage.color = (backgroundImage.color - (Color.black * backgroundImage.color.a));
		// Subtracting Color.black times alpha leaves RGB unchanged and drops alpha to zero, e.g.
		// (0.2, 0.2, 0.2, 0.8) becomes (0.2, 0.2, 0.2, 0). Both images therefore start fully
		// transparent, just as the background does on the line above.
		titleImage.color = (titleImage.color - (Color.black * titleImage.color.a));

		//無効扱いにしたい項目の初期化
		foreach (var tf in InitScaleZeroTfList)
		{
			// A zero scale hides these items until something scales them back up.
			tf.localScale = Vector3.zero;
		}

		//グレースケールON
		SwitchGrayScale(true);

		//復活ボタンのテキスト
		revivalButtonText.text = ("お茶" + Config.BAITO_REVIVAL_OTYA_COUNT + "杯で\n復活する");

		//演出スタート
		uiAnim.Play("FailureIn");
	}

	/// <summary>
	/// IAP処理からの返して
	/// </summary>
	public void OnCallbackIAP()
	{
		//お茶保有数の格納表示
		otyaCountText.text = "お茶保有数:" + DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
	}

	/// <summary>
	/// グレースケールにするか否かの判定
	/// </summary>
	/// <param name="isEnabled">グレースケールを有効とするか否か</param>
	private void SwitchGrayScale(bool isEnabled)
	{
		// One flag drives both properties, so grey buttons are never clickable. Passing false
		// clears the material back to null, which is the image's default.
		foreach (var button in grayScaleButtonList)
		{
			button.interactable = !isEnabled;
			button.image.material = (isEnabled ? grayScaleMat : null);
		}
	}

	//================================================================================
	// 画面ボタン
	//================================================================================

	/// <summary>
	/// 諦めるボタンを押したとき
	/// </summary>
	public void OnClickGiveUpButton()
	{
		//ボタン音
		SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

		uiAnim.Play("ClickFailureGiveUpButton");

		//リザルト判定をする
		DataManager.LatestBaitoData.IsFailure = true;
		// The amount earned is the store target minus what was still left, e.g. a target of 5000
		// with 1200 remaining records 3800.
		DataManager.LatestBaitoData.TotalPrice = (int)(DataManager.LatestBaitoData.CurrentStore.targetPrice - BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.decreatedTragetPrice);
		BaitoSceneMaker.I.baitoCanvas.dropMakerUI.OnStartAllDropScreenOutFalling();

		// CurrentCityIndex is treated as 1-based here, so index 1 reads cityList[0].
		var cityListIndex = (DataManager.LatestBaitoData.CurrentCityIndex - 1);
		// Takes the text after the first underscore in clearedKey as the store number. A key with
		// no underscore throws IndexOutOfRangeException, and a non-numeric part throws
		// FormatException; either one ends the handler before the status switch.
		var storeIndex = int.Parse(DataManager.LatestBaitoData.CurrentStore.clearedKey.Split('_')[1]);

		ThirdPartyManager.I.OnFirebaseAnalyticsSendLogEvent("Failure - " +
															DataManager.LatestBaitoData.CurrentCityIndex + ":" +
															DataManager.MapData.cityList[cityListIndex].cityName + " - " +
															storeIndex + ":" +
															DataManager.LatestBaitoData.CurrentStore.storeName);

		// The status switch comes last, after the result data and the log event are written.
		BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.SWITCH_GAME_EVENT_TO_HOME);
	}

	/// <summary>
	/// もう一回ボタンを押したとき
	/// </summary>
	public void OnClickRevivalButton()
	{
		//ボタン音
		SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

		uiAnim.Play("ClickFailureRevivalButton");

		// Read fresh from saved data rather than from the text, so a purchase made in the meantime
		// counts.
		var hasOtyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);

		if (Config.BAITO_REVIVAL_OTYA_COUNT <= hasOtyaCount)
		{
			// Deducts the cost before resuming, e.g. holding 5 with a cost of 3 saves 2.
			DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, (hasOtyaCount - Config.BAITO_REVIVAL_OTYA_COUNT));

			BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.REVIVAL_GAMING);
		}
		else
		{
			//グレースケールON
			SwitchGrayScale(true);

			// The buttons stay grey while the dialog is open. "開く" opens the purchase screen and
			// ungreys them in its close callback, while "やめとく" ungreys them at once.
			UIManager.I.OnInitDialogUI(BaitoSceneMaker.I.baitoCanvas.layer4, DialogUI.DialogEnum.SELECT,
										"お茶を不足しています。",
										("復活するには\nお茶が" + Config.BAITO_REVIVAL_OTYA_COUNT + "杯必要です。\nお茶購入画面を開きますか？"),
										"開く",
										"やめとく",
										() =>
										{
											UIManager.I.OnInitPurchaseUI(BaitoSceneMaker.I.baitoCanvas.layer4,
																		() =>
																		{
																			//グレースケールONOFF
																			SwitchGrayScale(false);
																		});
										},
										() =>
										{
											//グレースケールONOFF
											SwitchGrayScale(false);
										});
		}
	}

	#region animationEvents

	/// <summary>
	/// Animation-event handler that undoes the SwitchGrayScale(true) from OnInitUI, so the buttons
	/// become usable only once the intro has run.
	/// </summary>
	private void AnimFailurInCmpEvent()
	{
		//グレースケールOFF
		SwitchGrayScale(false);
	}

	#endregion
}

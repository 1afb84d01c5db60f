/*
 * Hooks a single click handler onto the required Button and plays clips on the required Animation.
 * The only type, a return button, acts in the team select, power up, mission, gacha, ranking,
 * reward present, title or sound settings events. It then plays the close sound and the click clip
 * and requests the home event with single-scene loading. In any other event a click does nothing.
 */
using Brimelin.Manager.Game;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

// ボタンはこのスクリプトで管理
[RequireComponent(typeof(Button), typeof(Animation))]
public class CustomButtonUI : MonoBehaviour
{
    public enum ButtonEnum
    {
        COMMON_RETURN,
    }
    Animation anim;
    Button button;
    [SerializeField] ButtonEnum buttonType;

    void Awake()
    {
        anim = GetComponent<Animation>();
        button = GetComponent<Button>();
        // Registered once per instance in Awake.
        button.onClick.AddListener(ClickButton);
    }

    void Reset()
    {
    }

    private void ClickButton()
    {
        switch (buttonType)
        {
            case ButtonEnum.COMMON_RETURN: // 「ホームに戻る」処理
                switch (GameManager.CurrentGameEvent)
                {
                    case GameManager.GameEventEnum.TEAM_SELECT:
                    case GameManager.GameEventEnum.POWER_UP:
                    case GameManager.GameEventEnum.MISSION:
                    case GameManager.GameEventEnum.GACHA:
                    case GameManager.GameEventEnum.RANKING:
                    case GameManager.GameEventEnum.REWARD_PRESENT:
                    case GameManager.GameEventEnum.TITLE:
                    case GameManager.GameEventEnum.SETTINGS_SOUND:
                        // 共通のボタンSE
                        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CLOSE_BUTTON);
                        // 共通の戻る時のボタンアニメ
                        PlayAnimation("ClickReturn");
                        // 退場アニメ後シーンロード
                        GameManager.OnSwitchEvent(GameManager.GameEventEnum.HOME, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
                        break;
                }
                break;
        }
    }

    private void PlayAnimation(string animName)
    {
        // Stop rewinds, so the clip replays from its start even if it was already running.
        if (anim.isPlaying) anim.Stop();
        anim.Play(animName);
    }
}

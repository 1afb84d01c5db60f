/*
 * Plays the character's Animation clips by state and sets the RunLoop speed. RUN_PAUSE stores the
 * RunLoop state's time before stopping it, as stopping rewinds it. RUN_RESTART replays RunLoop and
 * writes the stored time back.
 */
using UnityEngine;

public class CharaUI : MonoBehaviour
{
    public enum CharaAnimEnum
    {
        STAND_LOOP, // 待機状態
        RUN_LOOP, // 走行状態
        RUN_PAUSE, // ポーズ時の固定アニメ
        RUN_RESTART, // ポーズ解除時のアニメ
        KNOCK_OUT, // ノックアウト時
    }
    [SerializeField] private Animation charaAnim;
    private float runStateTime;
    private float prevSpeed;

    public void OnSwitchAnim(CharaAnimEnum charaAnimType)
    {
        // Every switch first stops whatever clip is playing; a pause reads RunLoop's time before that.
        if (charaAnimType == CharaAnimEnum.RUN_PAUSE) runStateTime = charaAnim["RunLoop"].time;
        if (charaAnim.isPlaying) charaAnim.Stop();
        switch (charaAnimType)
        {
            case CharaAnimEnum.STAND_LOOP: // 待機状態
                charaAnim.Play("StandLoop"); break;
            case CharaAnimEnum.RUN_LOOP: // 走行状態
                charaAnim.Play("RunLoop"); break;
            case CharaAnimEnum.RUN_PAUSE: // ポーズ中断
                charaAnim.Stop("RunLoop"); break;
            case CharaAnimEnum.RUN_RESTART: // ポーズ再開
                charaAnim.Play("RunLoop"); charaAnim["RunLoop"].time = runStateTime; break;
            case CharaAnimEnum.KNOCK_OUT: // ノックアウト
                charaAnim.Play("KnockOut"); break;
        }
    }

    // ローアニメの再生速度の変化
    public void OnSetAnimLoopSpeed(CharaAnimEnum animEnum, float speed)
    {
        // Changes under 0.1 from the last applied speed are ignored, e.g. 1.05 after 1.0; only
        // RunLoop's speed is ever set.
        if (Mathf.Abs(prevSpeed - speed) < 0.1f) return;
        prevSpeed = speed;
        charaAnim["RunLoop"].speed = speed;
    }
}

using UnityEngine;

/// <summary>
/// Baitoゲーム画面で使用するパーティクルシステムを制御するクラス
/// </summary>
public class BaitoParticleSystemController : MonoBehaviour
{
    /// <summary>
    /// スプリットドロップが走者に当たった時のエフェクト
    /// </summary>
    [SerializeField]
    private ParticleSystem forwardEffectPS;

    /// <summary>
    /// スプリットドロップが生まれた時のエフェクト
    /// </summary>
    [SerializeField]
    private ParticleSystem splitEffectPS;

    /// <summary>
    /// フィーバー中のエフェクト
    /// </summary>
    [SerializeField]
    private ParticleSystem feverEffectPS;

    /// <summary>
    /// 1回のエフェクトで出すパーティクルの数
    /// </summary>
    readonly int emitCount = 10;

    /// <summary>
    /// スプリットドロップが走者に当たった時のエフェクトを出す
    /// </summary>
    /// <param name="pos">エフェクトを出す座標</param>
    public void OnInstForwardEffect(Vector3 pos)
    {
        forwardEffectPS.transform.position = pos;
        forwardEffectPS.Emit(emitCount);
    }

    /// <summary>
    /// スプリットドロップが生まれた時のエフェクトを出す
    /// </summary>
    /// <param name="pos">エフェクトを出す座標</param>
    public void OnInstSplitEffect(Vector3 pos)
    {
        splitEffectPS.transform.position = pos;
        splitEffectPS.Emit(emitCount);
    }

    /// <summary>
    /// フィーバー中のエフェクトの切り替え
    /// </summary>
    /// <param name="isEnabled">エフェクトを出すか</param>
    public void OnSwitchFeverEffectEnable(bool isEnabled)
    {
        if (isEnabled)
        {
            feverEffectPS.Play();
        }
        else
        {
            feverEffectPS.Stop();
        }
    }
}

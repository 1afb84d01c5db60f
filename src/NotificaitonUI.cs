/// <summary>
/// 通知のUIの機能を持つクラス
/// </summary>

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notification badge that is shown or hidden as a pair of images, together with a looping
/// animation.
/// </summary>
public class NotificaitonUI : MonoBehaviour
{
    [SerializeField]
    private Animation uiAnim;
    [SerializeField]
    private Image noticeImage;
    [SerializeField]
    private Image exclamationImage;

    /// <summary>
    /// スイッチのオンオフ切り替え
    /// </summary>
    public void OnSwitchEnabled(bool isEnabled)
    {
        noticeImage.enabled = isEnabled;
        exclamationImage.enabled = isEnabled;

        // The IsPlaying checks avoid restarting the loop while it is already running and stop it
        // only when it is running, so repeated calls with the same value change nothing.
        if (isEnabled)
        {
            if (!uiAnim.IsPlaying("NotificationLoop"))
            {
                uiAnim.Play("NotificationLoop");
            }
        }
        else
        {
            if (uiAnim.IsPlaying("NotificationLoop"))
            {
                uiAnim.Stop();
            }
        }
    }
}

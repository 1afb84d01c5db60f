/*
 * Forwards the meter balloon's entry-animation end event to the lane UI.
 */
using UnityEngine;

public class BaitoMeterBalloonUI : MonoBehaviour
{
    [SerializeField] private BaitoLaneUI laneUI;

    // アニメーションイベント
    private void AnimMeterBalloonInCmpEvent()
    {
        laneUI.OnAnimMeterBalloonInCmpEvent();
    }
}

/*
 * Drives the loading overlay. Awake makes the black mask transparent and sets LoadSceneStatus to
 * FADE_IN_START, and Start plays the FadeIn clip and then waits frame by frame. When fade-in ends,
 * AnimFadeInComp hands the first child transform to UIManager with two callbacks: one marks
 * FADE_IN_COMPLETE and one plays FadeOut. AnimFadeOutComp records FADE_OUT_COMPLETE. Once
 * LoadSceneStatus reaches FADE_OUT_START, Start calls UIManager.OnEndLoadingUI.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Brimelin.Base;
using Brimelin.Manager.UI;
using Brimelin.Controller.Enum;

namespace Brimelin.Controller
{
    /// <summary>
    /// Loading scene controller.
    /// START＝アニメーションでフェードイン開始 -> Start()
    /// </summary>
    public class LoadCanvas : MonoBehaviour
    {
        /// <summary>
        /// ローディングシーン状態
        /// </summary>
        [HideInInspector]
        public LoadSceneEnum LoadSceneStatus;
        /// <summary>
        /// The m_ UI animation.
        /// </summary>
        private Animation m_UIAnimation;
        /// <summary>
        /// 黒マスク用背景
        /// </summary>
        [SerializeField]
        private Image BackgroundImage;

        /// <summary>
        /// Awake() this instance.
        /// </summary>
        private void Awake()
        {
            // Requires an Animation component on the same GameObject, holding clips named FadeIn
            // and FadeOut for the Play calls in this class.
            m_UIAnimation = GetComponent<Animation>();

            BackgroundImage.color = Color.clear;    // フェードインは徐々に黒くなっていく

            LoadSceneStatus = LoadSceneEnum.FADE_IN_START;
        }


        /// <summary>
        /// フレーム初回の更新.
        /// </summary>
        private IEnumerator Start()
        {
            m_UIAnimation.Play("FadeIn");

            while (true)
            {
                // Polls once per frame and exits only when LoadSceneStatus equals FADE_OUT_START;
                // the values this class sets itself are FADE_IN_START, FADE_IN_COMPLETE and
                // FADE_OUT_COMPLETE.
                if (LoadSceneStatus == LoadSceneEnum.FADE_OUT_START) { break; }

                yield return null;
            }

            UIManager.I.OnEndLoadingUI();
        }

        /// <summary>
        /// フェードインのアニメーション終了.
        /// </summary>
        private void AnimFadeInComp()
        {
            // The first child of this canvas is passed as the loading UI's parent; the first
            // callback only records the status, while the second starts the FadeOut clip that
            // later leads to AnimFadeOutComp.
            UIManager.I.OnInitLoadingUI(transform.GetChild(0), delegate()
                {
                    LoadSceneStatus = LoadSceneEnum.FADE_IN_COMPLETE;
                }, delegate()
                {
                    m_UIAnimation.Play("FadeOut");
                });
        }

        /// <summary>
        /// フェードアウトのアニメーション終了
        /// </summary>
        private void AnimFadeOutComp()
        {
            LoadSceneStatus = LoadSceneEnum.FADE_OUT_COMPLETE;
        }
    }
}

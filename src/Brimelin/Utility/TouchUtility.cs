/*
 * Reads the primary mouse button as a touch, giving one state per frame.
 */
using UnityEngine;

namespace Brimelin.Utility
{
    /// <summary>
    /// タッチ入力の共通処理
    /// </summary>
    public static class TouchUtility
    {
        /// <summary>
        /// タッチの状態
        /// </summary>
        public enum TouchInfo
        {
            None,
            Began,
            Ended,
        }

        /// <summary>
        /// このフレームのタッチの状態（タッチはマウスの左ボタンとして受け取る）
        /// </summary>
        public static TouchInfo GetTouchInfo
        {
            get
            {
                // Down is checked first, so in a frame where the button goes both down and up only
                // Began is returned. Ended comes on the frame the button is released.
                if (Input.GetMouseButtonDown(0))
                {
                    return TouchInfo.Began;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    return TouchInfo.Ended;
                }
                return TouchInfo.None;
            }
        }
    }
}

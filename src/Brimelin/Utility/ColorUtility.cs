/*
 * Color helpers: a transparent white and a parser from six hex digits to an opaque Color.
 */
using System;
using UnityEngine;

namespace Brimelin.Utility
{
    /// <summary>
    /// 色の共通処理
    /// </summary>
    public static class ColorUtility
    {
        /// <summary>
        /// 透明（アルファ0の白）
        /// </summary>
        public static Color Alpha
        {
            get { return new Color(1f, 1f, 1f, 0f); }
        }

        /// <summary>
        /// 16進数の文字列（"FFF8F0" のような RRGGBB）を色に変換する
        /// </summary>
        /// <param name="colorStr">RRGGBB の文字列</param>
        /// <returns>色</returns>
        public static Color ConvertStrToColor(string colorStr)
        {
            // Characters are read at fixed positions, so a leading '#' or fewer than six
            // characters fails to parse. Each pair is scaled to 0..1: "FF8000" gives 1, 0.502 and
            // 0 with alpha 1.
            int r = Convert.ToInt32(colorStr.Substring(0, 2), 16);
            int g = Convert.ToInt32(colorStr.Substring(2, 2), 16);
            int b = Convert.ToInt32(colorStr.Substring(4, 2), 16);
            return new Color(r / 255f, g / 255f, b / 255f);
        }
    }
}

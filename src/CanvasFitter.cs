/*
 * Adapts a canvas laid out for a 1242 by 2208 reference to the real canvas size. OnInitOnce runs
 * once per app, records the canvas size in Config and turns the device safe area into header and
 * footer insets in canvas units. Each instance's Awake then shifts, resizes and scales its
 * assigned rectangles along whichever axis differs from the reference. The adjustments add to the
 * current values, so applying them twice to one rectangle would double them.
 */
using Brimelin;
using UnityEngine;


public class CanvasFitter : MonoBehaviour
{
    [SerializeField]
    private RectTransform canvasRT = null;

    [Header("Position")]
    [SerializeField]
    private RectTransform[] FitRightRTs = null;
    [SerializeField]
    private RectTransform[] FitLeftRTs = null;
    [SerializeField]
    private RectTransform[] FitUpRTs = null;
    [SerializeField]
    private RectTransform[] FitDownRTs = null;

    [Header("Size")]
    [SerializeField]
    private RectTransform[] FitVirticalRTs = null;
    [SerializeField]
    private RectTransform[] FitHorizontalRTs = null;

    [Header("Scale")]
    [SerializeField]
    private RectTransform[] FitScaleRTs = null;

    /// <summary>
    /// Shared across instances; until OnInitOnce runs, the insets stay 0 and Awake shifts
    /// rectangles with no safe-area correction.
    /// </summary>
    private static bool isInited = false;
    private static float safeAreaHeader = 0;
    private static float safeAreaFooter = 0;

    void Awake()
    {
        // A canvas exactly 2208 high means the extra space is horizontal. Any other height, taller
        // or shorter, takes the vertical branch, where a shorter canvas gives a negative offset
        // that moves rectangles inward.
        if (Config.CANVAS_RERATIVE_HEIGHT == Config.CANVAS_FIT_HEIGHT)
        {
            // A 1442-wide canvas gives 100: right-fit rectangles move 100 units right, left-fit
            // ones 100 left, scaled ones grow by 1442/1242, and horizontal-fit ones widen by 200.
            float adjustFitPos = (Config.CANVAS_RERATIVE_WIDTH - Config.CANVAS_FIT_WIDTH) / 2f;
            foreach (RectTransform rTf in FitRightRTs)
            {
                rTf.offsetMin = (rTf.offsetMin + Vector2.right * (adjustFitPos));
                rTf.offsetMax = (rTf.offsetMax - Vector2.left * (adjustFitPos));
            }

            foreach (RectTransform rTf in FitLeftRTs)
            {
                rTf.offsetMin = (rTf.offsetMin + Vector2.left * (adjustFitPos));
                rTf.offsetMax = (rTf.offsetMax - Vector2.right * (adjustFitPos));
            }

            FitScale(false);

            if (FitHorizontalRTs != null && FitHorizontalRTs.Length > 0)
            {
                int fitNum = Config.CANVAS_RERATIVE_WIDTH - Config.CANVAS_FIT_WIDTH;
                foreach (RectTransform rTf in FitHorizontalRTs)
                {
                    rTf.sizeDelta = (rTf.sizeDelta + Vector2.right * (fitNum));
                }
            }
        }
        else
        {
            // A 2408-high canvas gives 100: top rectangles move up by 100 minus the header inset
            // and bottom ones down by 100 minus the footer inset, keeping edge content inside the
            // safe area.
            float adjustFitPos = (Config.CANVAS_RERATIVE_HEIGHT - Config.CANVAS_FIT_HEIGHT) / 2f;
            foreach (RectTransform rTf in FitUpRTs)
            {
                rTf.offsetMin = (rTf.offsetMin + Vector2.up * (adjustFitPos - safeAreaHeader));
                rTf.offsetMax = (rTf.offsetMax - Vector2.down * (adjustFitPos - safeAreaHeader));
            }

            foreach (RectTransform rTf in FitDownRTs)
            {
                rTf.offsetMin = (rTf.offsetMin + Vector2.down * (adjustFitPos - safeAreaFooter));
                rTf.offsetMax = (rTf.offsetMax - Vector2.up * (adjustFitPos - safeAreaFooter));
            }

            FitScale(true);

            if (FitVirticalRTs != null && FitVirticalRTs.Length > 0)
            {
                int fitNum = Config.CANVAS_RERATIVE_HEIGHT - Config.CANVAS_FIT_HEIGHT;
                foreach (RectTransform rTf in FitVirticalRTs)
                {
                    rTf.sizeDelta = (rTf.sizeDelta + Vector2.up * (fitNum));
                }
            }


        }
    }

    public void OnInitOnce()
    {
        if (!isInited)
        {
            Config.CANVAS_RERATIVE_WIDTH = (int)canvasRT.sizeDelta.x;
            Config.CANVAS_RERATIVE_HEIGHT = (int)canvasRT.sizeDelta.y;
            InitSafeArea();

            isInited = true;
        }
    }

    private void FitScale(bool isFitVertical)
    {
        if (FitScaleRTs != null && FitScaleRTs.Length > 0)
        {
            float fitNum = isFitVertical ? (float)Config.CANVAS_RERATIVE_HEIGHT / Config.CANVAS_FIT_HEIGHT : (float)Config.CANVAS_RERATIVE_WIDTH / Config.CANVAS_FIT_WIDTH;
            foreach (RectTransform rTf in FitScaleRTs)
            {
                rTf.localScale = (rTf.localScale * fitNum);
            }

        }
    }

    /// <summary>
    /// Insets are the safe-area margins as fractions of the display's pixel height, scaled to the
    /// canvas height. On a 2436-pixel display with a 2689-high canvas and a safe area from 102 to
    /// 2392, the header is 2689 × 44/2436 ≈ 48.6 and the footer 2689 × 102/2436 ≈ 112.6.
    /// </summary>
    private void InitSafeArea()
    {
        Rect safeArea = Screen.safeArea;
        Display mainDisplay = Display.displays[0];
        Vector2Int deviceSize = new Vector2Int(mainDisplay.systemWidth, mainDisplay.systemHeight);

        Vector2 anchorMin = safeArea.position;
        Vector2 anchorMax = safeArea.position + safeArea.size;

        anchorMin.x /= deviceSize.x;
        anchorMin.y /= deviceSize.y;

        anchorMax.x /= deviceSize.x; ;
        anchorMax.y /= deviceSize.y;

        safeAreaHeader = Config.CANVAS_RERATIVE_HEIGHT * (1f - anchorMax.y);
        safeAreaFooter = Config.CANVAS_RERATIVE_HEIGHT * (anchorMin.y);
    }
}

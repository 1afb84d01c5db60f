using UnityEngine;

/// <summary>
/// パーティクルをA地点からB地点へ動かすクラス
/// </summary>
public class LerpParticleSystemController : MonoBehaviour
{
    /// <summary>
    /// 動き終わった後に実行するデリゲート
    /// </summary>
    public delegate void AfterUIOutFunc();

    /// <summary>
    /// 動き終わるまでの時間
    /// </summary>
    readonly float moveCmpTime = 0.5f;

    /// <summary>
    /// スタート地点
    /// </summary>
    Vector3 fromPos;

    /// <summary>
    /// ゴール地点
    /// </summary>
    Vector3 toPos;

    /// <summary>
    /// 動き始めてからの経過時間
    /// </summary>
    float moveDeltaTime;

    /// <summary>
    /// 動いている最中か
    /// </summary>
    bool isMoving = false;

    /// <summary>
    /// 動き終わった後に実行する処理
    /// </summary>
    AfterUIOutFunc _afterUIOutFunc;

    /// <summary>
    /// A地点からB地点への移動を始める
    /// </summary>
    /// <param name="fromPos">スタート地点</param>
    /// <param name="toPos">ゴール地点</param>
    /// <param name="afterUIOutFunc">動き終わった後に実行する処理</param>
    public void OnInitAtoB(Vector3 fromPos, Vector3 toPos, AfterUIOutFunc afterUIOutFunc)
    {
        this.fromPos = fromPos;
        this.toPos = toPos;
        _afterUIOutFunc = afterUIOutFunc;

        transform.position = fromPos;
        moveDeltaTime = 0f;
        isMoving = true;
    }

    void Update()
    {
        if (!isMoving)
        {
            return;
        }

        moveDeltaTime += Time.deltaTime;
        transform.position = Vector3.Lerp(fromPos, toPos, moveDeltaTime / moveCmpTime);

        if (moveDeltaTime >= moveCmpTime)
        {
            // 一度だけ実行する
            isMoving = false;
            _afterUIOutFunc();
        }
    }
}

/*
 * Plays background music and sound effects from a catalogue read once from the "sound" JSON. Each
 * entry's clip is loaded and kept in a static dictionary keyed by SoundEnum. Looping entries use
 * the single serialized BGM AudioSource and are faded in or out by at most one tracked coroutine.
 * Non-looping entries play on a pool of AudioSources added to this GameObject as needed.
 * Requesting the same file again within 0.1 seconds of the last play is ignored.
 */
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Manager.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brimelin.Manager.Sound
{
    public class SoundManager : BaseSingletonMonoBehaviour<SoundManager>
    {
        // サウンドのクリップ一覧
        private static Dictionary<SoundEnum, SoundClipClass> m_SoundDic = new Dictionary<SoundEnum, SoundClipClass>();

        [Header("BGM")]
        [SerializeField] AudioSource BGMAudioSource;    // BGM用（停止中に呼ばれると、その曲の冒頭から流れだすため、enum管理しステータスを保持の為、Source単体）
        /// <summary>
        /// Holds the one running BGM fade so that a new fade or a stop can cancel it; otherwise two
        /// coroutines would set the same volume each frame.
        /// </summary>
        private Coroutine BGMFadeCoroutine;             // BGMのフェード（次のフェードの開始時に止める）

        [Header("SE")]
        private List<AudioSource> SEAudioSourceList;     // SE用（同時複数再生を行う為、Source複数）

        // サウンド作成完了フラグ（現状Singletonだが、イベントでの複数インスタンス化の場合を考え残しておく）
        public static bool IsSetuped = false;

        // 前回音再生時間
        private float prevPlayTime = 0;
        /// <summary>
        /// Together with prevPlayTime, this remembers the last file played so that OnPlay can drop
        /// a repeat of it within 0.1 seconds.
        /// </summary>
        private string prevSoundFileName;

        // 再生音一覧
        public enum SoundEnum
        {
            NONE,
            BGM_TITLE,
            BGM_MAIN,
            BGM_BAITO,
            BGM_BAITO_FEVER,
            BGM_BAITO_PAUSE,
            BGM_BAITO_FAILURE,
            BGM_COUNT_DOWN,
            BGM_BAITO_SUCCESS,
            SE_BAITO_SUCCESS,
            SE_COUNT_DOWN,
            SE_OPEN_BUTTON,
            SE_CLOSE_BUTTON,
            SE_SELECT_BUTTON,
            SE_LEVEL_UP_BUTTON,
            SE_DROP_SPLIT,
            SE_DROP_SPLIT2,
            SE_DROP_EXPLOSION,
            SE_SPECIAL_CROSS_DROP,
            SE_MISS_TOUCH,
            SE_FALLING,
            SE_CHARA_FALLING,
            SE_GACHA_RESULT,
            SE_STAMINA_UP,
            SE_KOBAN_GET,
            SE_COMBO_DOWN,
        }

        protected override void Awake()
        {
            // After the base setup, the BGM source starts at volume 0, so the first OnPlay fades
            // it up from silence.
            base.Awake();

            // == 初期設定 ==========
            // ボリュームを下げといて、呼んだ時にフェードで清楚
            BGMAudioSource.volume = 0f;

            // ループ
            BGMAudioSource.loop = true;
        }

		void Start()
        {
            // InitSetup does nothing once the static IsSetuped flag is true. OnPlay also calls it,
            // in case OnPlay runs before Start.
            InitSetup();
        }

        // =============================================================================
        // サウンド再生
        // =============================================================================
		public void OnPlay(SoundEnum type, float fadeTime = 1f, float pitch = -1f)
        {
            // 初期設定
            // プレイ毎初期設定（効果音）
            InitSetup();

            // Indexing throws KeyNotFoundException when the JSON had no entry for this SoundEnum.
            SoundClipClass soundClip = m_SoundDic[type];

            // Example: a file played at 5.00 s of real time is skipped if requested again at 5.05
            // s but played at 5.11 s. Real time ignores Time.timeScale. A different file is never
            // skipped.
            if (soundClip.SoundFileName == prevSoundFileName && (prevPlayTime + 0.1f) >= Time.realtimeSinceStartup)
            {
                    return;
            }

            prevSoundFileName = soundClip.SoundFileName;
            prevPlayTime = Time.realtimeSinceStartup;

            // Any negative pitch, including the default -1, falls back to the pitch from the JSON
            // entry; zero or more is used as given.
            float playPitch = (pitch >= 0) ? pitch : soundClip.Pitch;

            if (soundClip.IsLoop)
            {
                // ループ再生の場合
                // 現シーンでのBGMの変更とみなし、保持しているSourceを使用する
                BGMAudioSource.clip = soundClip.Clip;
                BGMAudioSource.pitch = playPitch;

                // Play is called only when the source is stopped. The fade that follows always
                // starts from the source's current volume.
                if (!BGMAudioSource.isPlaying)
                {
                    BGMAudioSource.Play();
                }

                if (BGMFadeCoroutine != null) StopCoroutine(BGMFadeCoroutine);
                BGMFadeCoroutine = StartCoroutine(FadeVolume(BGMAudioSource, fadeTime, soundClip.Volume));
            }
            else
            {
                // ループしない場合
                // 効果音として、再生中でない AudioSource を使い回し、無ければ生成を行う
                AudioSource se = null;

                // The loop has no break, so the last idle source in the list is chosen. A new
                // source is added only when all are playing, and sources are never removed from
                // the list.
                for (int i = 0; i < SEAudioSourceList.Count; i++)
                {
                    if (!SEAudioSourceList[i].isPlaying)
                    {
                        se = SEAudioSourceList[i];
                    }
                }

                if (se == null)
                {
                    // 同時再生用に新規で AudioSource を生成
                    se = gameObject.AddComponent<AudioSource>();

                    SEAudioSourceList.Add(se);
                }

                se.clip = soundClip.Clip;
                se.pitch = playPitch;
                se.volume = soundClip.Volume;
                // IsLoop is always false in this branch, so effect sources never loop.
                se.loop = soundClip.IsLoop;
                se.Play();
            }
        }

		public void OnChangeBGMPitch(float pitch)
        {
            // Changes only the BGM source's pitch. The next looping OnPlay sets it back to the
            // entry's pitch or the given one.
            BGMAudioSource.pitch = pitch;
        }

        // =============================================================================
        // サウンド停止
        // =============================================================================
        /// <summary>
        /// BGM 停止
        /// </summary>
		public void OnStopBGM(float fadeTime = 1f)
        {
            if (BGMFadeCoroutine != null) StopCoroutine(BGMFadeCoroutine);
            // Fading to 0 makes FadeVolume stop the source at the end, so a later OnPlay starts
            // the clip from its beginning.
            BGMFadeCoroutine = StartCoroutine(FadeVolume(BGMAudioSource, fadeTime, 0f));
        }

        /// <summary>
        /// SE 停止
        /// </summary>
		public void OnStopSE(SoundEnum type, float fadeTime = 0.25f)
        {
            SoundClipClass soundClip = m_SoundDic[type];

            foreach (AudioSource se in SEAudioSourceList)
            {
                // Matches by clip name and fades only the first playing source found. These fades
                // are not stored in BGMFadeCoroutine.
                if (se.isPlaying && se.clip.name == soundClip.Clip.name)
                {
                    StartCoroutine(FadeVolume(se, fadeTime, 0f));
                    break;
                }
            }
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        private void InitSetup()
        {
            // == 初期化 ==========
            if (!IsSetuped)
            {
                // The list belongs to this instance, but the dictionary and the flag are static,
                // so loading happens once per run.
                SEAudioSourceList = new List<AudioSource>();

                // == サウンドの設定 ==========
                // 全体
                SoundClass soundClass = ResourceManager.OnLoadResurce<SoundClass>(ResourceManager.ResurceEnum.JSON, "sound");

                foreach (SoundClipClass clip in soundClass.SoundList)
                {
                    clip.Clip = ResourceManager.OnLoadResurce<AudioClip>(ResourceManager.ResurceEnum.AUDIO_CLIP, clip.SoundFileName);
                    // Enum names from the JSON are parsed ignoring case, so "bgm_main" becomes
                    // BGM_MAIN. An unknown name makes Enum.Parse throw, and a repeated one makes
                    // Add throw.
                    m_SoundDic.Add((SoundEnum)Enum.Parse(typeof(SoundEnum), clip.Enum, true), clip);
                }

                IsSetuped = true;
            }
        }

        /// <summary>
        /// ボリューム変更
        /// </summary>
		private IEnumerator FadeVolume(AudioSource audioSource, float time, float volume = 0f)
        {
            float elapsedTime = 0f;
            float defVolume = audioSource.volume;

            // If time is 0 or less, the loop is skipped and the volume jumps straight to the
            // target. Example: fading from 0 to 0.8 over 1 s gives 0.2 after 0.25 s of frames.
            while (time > elapsedTime)
            {
                elapsedTime += Time.deltaTime;

                audioSource.volume = Mathf.Lerp(defVolume, volume, elapsedTime / time);
                yield return null;
            }

            // 目標値に調整する
            audioSource.volume = volume;

            // Stopping at zero frees an effect source for reuse and means a stopped BGM restarts
            // from its start on the next Play.
            if (volume <= 0)
            { 
                audioSource.Stop();
            }
        }
    }
}

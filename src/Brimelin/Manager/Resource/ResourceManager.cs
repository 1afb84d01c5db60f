/*
 * Maps a resource category and a name to a path under a Unity Resources folder, loads the asset
 * there and returns it as the caller's type T. JSON categories are parsed into T with JsonUtility.
 * Character sprites come from one atlas, which is loaded on first use and kept in a static field.
 * Every other category returns a prefab or audio clip cast through object, so the caller must
 * choose a T that matches the category.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace Brimelin.Manager.Resource
{
    public static class ResourceManager
    {
        public enum ResurceEnum
        {
            SPRITE_CHARACTER,
            JSON,
            JSON_TOWN,
            UI_BAITO,
            UI_CHARACTER,
            UI_DIALOG,
            UI_LOADING,
            UI_PURCHASE,
            UI_TUTORIAL,
            UI_TALK,
            UI_MENU,
            AUDIO_CLIP,
            OBJECT
        }

        /// <summary>
        /// Shared by all callers. It stays null until the first SPRITE_CHARACTER request and is
        /// never reloaded after that.
        /// </summary>
        static SpriteAtlas characterAtlas;

        /// <summary>
        /// Resource フォルダからのデータ読み込み処理（JSON に変換できない場合はジェネリック）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resurceType">リソースタイプ</param>
        /// <param name="resurceName">リソース名</param>
        /// <returns></returns>
        public static T OnLoadResurce<T>(ResurceEnum resurceType, string resurceName)
        {
            switch (resurceType)
            {
                case ResurceEnum.SPRITE_CHARACTER:
                    if (characterAtlas == null)
                    {
                        characterAtlas = Resources.Load<SpriteAtlas>("CharacterAtlas");
                    }
                    // The cast through object lets a Sprite be returned as the generic T. T must
                    // be Sprite or a base type of it, or the cast throws InvalidCastException.
                    return (T)(object)characterAtlas.GetSprite(resurceName);
                case ResurceEnum.JSON:
                    // If no TextAsset exists at the path, Resources.Load returns null and reading
                    // text throws, so the name must match a file under Jsons.
                    return JsonUtility.FromJson<T>(Resources.Load<TextAsset>("Jsons/" + resurceName).text);
                case ResurceEnum.JSON_TOWN:
                    return JsonUtility.FromJson<T>(Resources.Load<TextAsset>("Jsons/Towns/" + resurceName).text);
                case ResurceEnum.UI_BAITO:
                    return (T)(object)Resources.Load<GameObject>("UIs/Baito/" + resurceName);
                case ResurceEnum.UI_CHARACTER:
                    return (T)(object)Resources.Load<GameObject>("UIs/Characters/" + resurceName);
                case ResurceEnum.UI_DIALOG:
                    return (T)(object)Resources.Load<GameObject>("UIs/Dialog/" + resurceName);
                case ResurceEnum.UI_LOADING:
                    return (T)(object)Resources.Load<GameObject>("UIs/Loading/" + resurceName);
                case ResurceEnum.UI_PURCHASE:
                    return (T)(object)Resources.Load<GameObject>("UIs/Purchase/" + resurceName);
                case ResurceEnum.UI_TUTORIAL:
                    return (T)(object)Resources.Load<GameObject>("UIs/Tutorial/" + resurceName);
                case ResurceEnum.UI_TALK:
                    return (T)(object)Resources.Load<GameObject>("UIs/Talk/" + resurceName);
                case ResurceEnum.UI_MENU:
                    return (T)(object)Resources.Load<GameObject>("UIs/Menu/" + resurceName);
                case ResurceEnum.AUDIO_CLIP:
                    return (T)(object)Resources.Load<AudioClip>("Sounds/" + resurceName);
                case ResurceEnum.OBJECT:
                    return (T)(object)Resources.Load<GameObject>("Objects/" + resurceName);
                // Every named category has its own case, so this branch is reached only by an
                // integer cast to the enum that is outside the list. The name is then used as a
                // path from the Resources root.
                default:
                    return (T)(object)Resources.Load<GameObject>(resurceName);
            }
        }
    }
}

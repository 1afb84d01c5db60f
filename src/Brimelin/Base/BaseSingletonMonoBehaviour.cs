/*
 * Gives each component type T one static instance. The accessor finds an existing one in the
 * loaded scenes or, for manager types, creates a tagged GameObject that carries it. Awake
 * registers the instance, removes duplicate components and keeps the instance's manager-tagged
 * object alive across scene loads.
 */
using UnityEngine;

namespace Brimelin.Base
{
    public class BaseSingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T I {
            get {
                if (instance == null) {
                    instance = (T)FindObjectOfType(typeof(T));
                    if (instance == null) {
                        // Managerが属するクラスで、アタッチされていないならアタッチする
                        var typeNameParts = typeof(T).ToString().Split('.');
                        if(typeNameParts[1] == "Manager") {
                            GameObject go = new GameObject();
                            go.name = typeNameParts[2] + "Manager";
                            go.tag = "Manager";
                            go.layer = 2;
                            go.AddComponent<T>();
                        }
                        Debug.LogWarning(typeof(T) + " is nothing");
                    }
                }
                return instance;
            }
        }

        virtual protected void Awake() {
            InitInstance();
            // 破棄された重複インスタンスのオブジェクトはシーンと共に破棄させる
            if (this != I) return;
            switch (gameObject.tag)
            {
                case "Manager":
                {
                    DontDestroyOnLoad(gameObject);
                    break;
                }
                case "SceneMaker":
                case "Canvas":
                case "SpriteCanvas":
                case "Player":
                default:
                {
                    break;
                }
            }
        }

        protected void InitInstance() {
            if (this == I) {
                return;
            }
            // Removes only this component, not its GameObject, when another instance already holds
            // the slot.
            Destroy(this);
        }
    }
}

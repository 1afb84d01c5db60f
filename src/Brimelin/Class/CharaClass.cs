/*
 * Derives a character's power and upgrade price from its saved level. The level is read from the
 * data manager under this character's key on every access and nothing is cached, so each property
 * follows the latest save.
 */
using UnityEngine;
using Brimelin.Manager.Data;

namespace Brimelin.Class
{
    [System.Serializable]
    public class CharaClass
    {
        public string key;
        public string name;
        public Sprite singleSprite;
        public int powerMin;
        public int powerMax;
        public int priceMin;
        public int priceMax;

        /// <summary>
        /// Caps the level at 100, maps it linearly onto powerMin..powerMax and truncates, so with
        /// 10 and 110 at level 50 this gives 60.
        /// </summary>
        public int CurrentPower {
            get {
                var charaLevel = DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, key);
                charaLevel = charaLevel >= 100 ? 100 : charaLevel;

                float powerLerpRate = (float)charaLevel / 100f;
                return (int)Mathf.Lerp(this.powerMin, this.powerMax, powerLerpRate);
            }
        }
        public int NextLevelPower {
            get {
                var charaLevel = DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, key);
                // Looks one level ahead, except at 100 or above, where the value stays at the cap.
                charaLevel = charaLevel >= 100 ? 100 : charaLevel + 1;

                float powerLerpRate = (float)charaLevel / 100f;
                return (int)Mathf.Lerp(this.powerMin, this.powerMax, powerLerpRate);
            }
        }
        public int CurrentPrice {
            get {
                var charaLevel = DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, key);
                charaLevel = charaLevel >= 100 ? 100 : charaLevel;

                // The level is offset by one, so level 1 costs priceMin and level 100 uses a rate
                // of 0.99; level 0 gives a negative rate, which Lerp clamps to 0.
                float priceLerpRate = ((float)charaLevel - 1) / 100f;
                return (int)Mathf.Lerp(this.priceMin, this.priceMax, priceLerpRate);
            }
        }
    }
}

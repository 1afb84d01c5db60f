/*
 * Holds the world map's cities and the fixed number of stores that each city index gets.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class MapClass
    {
        public CityClass[] cityList;

        /// <summary>
        /// Indexes 0 to 3 give 3, 4, 5 and 7 stores; index 4, anything larger and any negative
        /// index fall through to 10.
        /// </summary>
        public static int OnGetStoreCountByCityIndex(int cityIndex)
        {
            switch (cityIndex)
            {
                case 0:
                    return 3;
                case 1:
                    return 4;
                case 2:
                    return 5;
                case 3:
                    return 7;
                case 4:
                default:
                    return 10;
            }
        }
    }

    [System.Serializable]
    public class CityClass
    {
        public int cityIndex;
        public string cityName;
        public Vector2 mapPos;
        public string townJsonFileName;
    }
}

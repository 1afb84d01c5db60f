/*
 * Writes a store name into the banner's Text slots, one character per slot, shortening names
 * longer than six characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaitoNorenUI : MonoBehaviour
{
    [SerializeField] private Text[] storeNameTextList;

    // 店名を設定
    public void OnSetStoreName(string storeName)
    {
        int storeLenght = storeName.Length;

        for (int i = 0; i < storeLenght; i++)
        {
            // Names of six or fewer characters fill the slots one by one; an eight-character name
            // puts its first five characters in slots 0–4, the abbreviation mark in slot 5, and
            // skips the rest.
            if (i < 5 || storeLenght <= 6) storeNameTextList[i].text = storeName[i].ToString();
            else if (i == 5) storeNameTextList[i].text = "(略)";
        }
    }
}

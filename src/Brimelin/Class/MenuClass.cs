/*
 * Serializable list of menu events, each with an index, a title and a message.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class MenuClass
    {
        public MenuEventClass[] menuEventList;
    }

    [System.Serializable]
    public class MenuEventClass
    {
        public int index;
        public string title;
        public string message;
    }
}

/*
 * Serializable dialogue script in which tasks hold ordered events. Each event has a message, an
 * animation and a fit target, plus on/off flags stored as strings rather than booleans.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class TalkClass
    {
        public TalkTaskClass[] taskList;
    }

    [System.Serializable]
    public class TalkTaskClass
    {
        public TalkEventClass[] eventList;
    }

    [System.Serializable]
    public class TalkEventClass
    {
        public string message;
        public string animation;
        public string fitTarget;
        public string unmaskEnabled;
        public string tapMessageEnabled;
        public string raycastTarget;
        /// <summary>
        /// Tutorial events have no such flag.
        /// </summary>
        public string runningEventEnabled;
    }
}

/*
 * Serializable tutorial script with the same task-to-event nesting and string flags as the
 * dialogue data, minus the running-event flag.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class TutorialClass
    {
        public TutorialTaskClass[] taskList;
    }

    [System.Serializable]
    public class TutorialTaskClass
    {
        public TutorialEventClass[] eventList;
    }

    [System.Serializable]
    public class TutorialEventClass
    {
        public string message;
        public string animation;
        public string fitTarget;
        public string unmaskEnabled;
        public string tapMessageEnabled;
        public string raycastTarget;
    }
}

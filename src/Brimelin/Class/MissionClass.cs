/*
 * Serializable mission data: daily and weekly task lists plus one main-task value, where each task
 * pairs a type string with a target value and a reward.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class MissionClass
    {
        public MissionTaskClass[] dailyTaskList;
        public MissionTaskClass[] weekTaskList;
        public int mainTaskValue;
    }

    [System.Serializable]
    public class MissionTaskClass
    {
        public int taskIndex;
        public string taskType;
        public int taskValue;
        public int rewardValue;
    }
}

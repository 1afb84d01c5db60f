/*
 * Serializable sound table that maps an enum name to a file with volume, pitch and loop settings.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class SoundClass
    {
        public SoundClipClass[] SoundList;
    }

    [System.Serializable]
    public class SoundClipClass
    {
        public string Enum;
        public string SoundFileName;
        public float Volume;
        public float Pitch;
        public bool IsLoop;

        /// <summary>
        /// This is a property, so Unity serialization skips it and the clip must be assigned in
        /// code.
        /// </summary>
        public AudioClip Clip { get; set; }
    }
}

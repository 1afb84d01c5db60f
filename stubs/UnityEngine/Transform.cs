/*
 * Stand-in for Transform and RectTransform: children in order, SetParent, sibling index, and a
 * position that is the parent's position plus the local one (no rotation or scale is applied).
 * anchoredPosition is the local position's x and y; sizeDelta, offsets, anchors and pivot are kept
 * as plain values (there is no layout). A new RectTransform is the size of the screen, as the
 * scenes' canvases are. GetChild past the last child of a placeholder adds blank children.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        Self = 1
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles { get; set; }

        public Vector3 eulerAngles
        {
            get { return parentT == null ? localEulerAngles : parentT.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentT == null ? value : value - parentT.eulerAngles; }
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            localEulerAngles += eulers;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            World.Reparent(this, parent);
            if (worldPositionStays) position = world;
        }

        public Transform GetChild(int index)
        {
            if (index >= children.Count && go.placeholder)
            {
                while (children.Count <= index)
                {
                    World.NewChild(go, children.Count.ToString());
                }
            }
            return children[index];
        }

        public void SetAsLastSibling()
        {
            List<Transform> list = World.SiblingList(this);
            list.Remove(this);
            list.Add(this);
        }

        public void SetAsFirstSibling()
        {
            List<Transform> list = World.SiblingList(this);
            list.Remove(this);
            list.Insert(0, this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(Screen.width, Screen.height);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }
}

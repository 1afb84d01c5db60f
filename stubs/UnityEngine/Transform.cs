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
        private Vector3 m_LocalPosition;
        private Vector3 m_LocalScale = Vector3.one;
        private Vector3 m_LocalEulerAngles;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get { return parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition; }
            set { m_LocalPosition = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalEulerAngles; }
            set { m_LocalEulerAngles = value; }
        }

        public Vector3 eulerAngles
        {
            get { return parentT == null ? m_LocalEulerAngles : parentT.eulerAngles + m_LocalEulerAngles; }
            set { m_LocalEulerAngles = parentT == null ? value : value - parentT.eulerAngles; }
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            m_LocalEulerAngles += eulers;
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
        private Vector2 m_SizeDelta = new Vector2(Screen.width, Screen.height);
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_OffsetMin;
        private Vector2 m_OffsetMax;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 offsetMin
        {
            get { return m_OffsetMin; }
            set { m_OffsetMin = value; }
        }

        public Vector2 offsetMax
        {
            get { return m_OffsetMax; }
            set { m_OffsetMax = value; }
        }
    }
}

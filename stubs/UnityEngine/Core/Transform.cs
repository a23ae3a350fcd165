// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, sibling order, plain local/world values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 ls = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// Only ever changed by callers in this stub; Unity sets it to true itself whenever the
        /// transform's position, rotation or scale changes.
        /// </summary>
        public bool hasChanged { get; set; }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy;
            if (parentTr != null) parentTr.children.Remove(this);
            else go.MoveToScene(null);
            parentTr = p;
            if (p != null) p.children.Add(this);
            else if (!go.IsAsset) go.MoveToScene(SceneManagement.SceneManager.ActiveData);
            if (worldPositionStays) { position = wp; rotation = wr; SetLossy(wsc); }
            bool nowActive = go.activeInHierarchy;
            if (!go.IsAsset && wasActive != nowActive) { if (nowActive) Lifecycle.Activate(go); else Lifecycle.Deactivate(go); }
        }
        void SetLossy(Vector3 w)
        {
            if (parentTr == null) { ls = w; return; }
            var p = parentTr.lossyScale;
            ls = new Vector3(p.x == 0 ? w.x : w.x / p.x, p.y == 0 ? w.y : w.y / p.y, p.z == 0 ? w.z : w.z / p.z);
        }

        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }
        public int GetSiblingIndex() => parentTr != null ? parentTr.children.IndexOf(this) : Siblings().IndexOf(go);
        List<GameObject> Siblings() => go.sceneData != null ? go.sceneData.roots : new List<GameObject>();
        public void SetSiblingIndex(int index)
        {
            if (parentTr != null) { var l = parentTr.children; l.Remove(this); l.Insert(Math.Clamp(index, 0, l.Count), this); }
            else { var l = Siblings(); if (!l.Remove(go)) return; l.Insert(Math.Clamp(index, 0, l.Count), go); }
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in children.ToList()) c.SetParent(null, true); }

        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { t = t.parentTr; if (t == null) return null; continue; }
                Transform hit = null;
                foreach (var c in t.children) if (c.go.name == part) { hit = c; break; }
                if (hit == null && t.go.Placeholder) hit = Placeholders.NamedChild(t, part); // a placeholder prefab holds the children its scripts look up
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public Transform GetChildByName(string n) => Find(n);

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive = true)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToList())
            {
                if (!includeInactive && !c.go.activeSelf) continue;
                foreach (var d in c.SelfAndDescendants(true)) if (includeInactive || d.go.activeInHierarchy) yield return d;
            }
        }

        // ---- values ----
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Quaternion rotation
        {
            get => parentTr == null ? lr : Mul(parentTr.rotation, lr);
            set => lr = parentTr == null ? value : Mul(Inv(parentTr.rotation), value);
        }
        public Vector3 position
        {
            get => parentTr == null ? lp : parentTr.TransformPoint(lp);
            set => lp = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }
        public Vector3 lossyScale
        {
            get { if (parentTr == null) return ls; var p = parentTr.lossyScale; return new Vector3(p.x * ls.x, p.y * ls.y, p.z * ls.z); }
        }
        public Vector3 right { get => Rot(rotation, new Vector3(1, 0, 0)); }
        public Vector3 up { get => Rot(rotation, new Vector3(0, 1, 0)); }
        public Vector3 forward { get => Rot(rotation, new Vector3(0, 0, 1)); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var s = lossyScale; var w = Rot(rotation, new Vector3(p.x * s.x, p.y * s.y, p.z * s.z)); var o = position;
            return new Vector3(o.x + w.x, o.y + w.y, o.z + w.z);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var o = position; var s = lossyScale;
            var v = Rot(Inv(rotation), new Vector3(p.x - o.x, p.y - o.y, p.z - o.z));
            return new Vector3(s.x == 0 ? v.x : v.x / s.x, s.y == 0 ? v.y : v.y / s.y, s.z == 0 ? v.z : v.z / s.z);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => Rot(rotation, d);
        public Vector3 InverseTransformDirection(Vector3 d) => Rot(Inv(rotation), d);
        public Vector3 TransformVector(Vector3 v) { var s = lossyScale; return Rot(rotation, new Vector3(v.x * s.x, v.y * s.y, v.z * s.z)); }

        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space space)
        {
            var d = space == Space.Self ? TransformDirection(t) : t; var p = position;
            position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
        }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space space) => Translate(new Vector3(x, y, z), space);
        public void Translate(Vector3 t, Transform relativeTo) => Translate(relativeTo != null ? relativeTo.TransformDirection(t) : t, Space.World);
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space space)
        {
            var q = Quaternion.Euler(euler);
            if (space == Space.Self) lr = Mul(lr, q); else rotation = Mul(q, rotation);
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space space) => Rotate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (space == Space.Self) lr = Mul(lr, q); else rotation = Mul(q, rotation);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis); var p = position;
            var d = Rot(q, new Vector3(p.x - point.x, p.y - point.y, p.z - point.z));
            position = new Vector3(point.x + d.x, point.y + d.y, point.z + d.z);
            rotation = Mul(q, rotation);
        }
        /// <summary>
        /// All LookAt overloads are empty here and leave the rotation unchanged; Unity rotates the
        /// transform so its forward axis points at the target.
        /// </summary>
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition) { }
        public void LookAt(Transform target, Vector3 worldUp) { }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        internal static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        internal static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        internal static Vector3 Rot(Quaternion q, Vector3 v)
        {
            if (q.x == 0 && q.y == 0 && q.z == 0) return v;
            var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inv(q));
            return new Vector3(r.x, r.y, r.z);
        }

        internal void CopyLocal(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }

        internal static RectTransform MakeRect(GameObject g)
        {
            var old = g.tr; var rt = new RectTransform { go = g };
            rt.CopyLocal(old);
            rt.parentTr = old.parentTr;
            if (old.parentTr != null) { var l = old.parentTr.children; l[l.IndexOf(old)] = rt; }
            foreach (var c in old.children) { c.parentTr = rt; rt.children.Add(c); }
            old.children.Clear(); old.parentTr = null; old.destroyed = true;
            g.ComponentList[g.ComponentList.IndexOf(old)] = rt;
            g.tr = rt;
            return rt;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// offsetMin and offsetMax are stored on their own and affect nothing else; in Unity they
        /// are derived from the anchors, anchoredPosition and sizeDelta, and setting them changes
        /// those values.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// The rect is built from sizeDelta and pivot only, ignoring anchors and the parent's size;
        /// with the defaults 100×100 and pivot 0.5 it is (-50, -50, 100, 100). In Unity, stretched
        /// anchors add a share of the parent's rect to the size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        /// <summary>
        /// The size is written straight into sizeDelta; Unity subtracts the anchored share of the
        /// parent's size, so the two agree only when the anchors on that axis coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0)); corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0)); corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }
    }
}

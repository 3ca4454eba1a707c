// Stand-in for Unity's 2D trigger contacts (there is no physics simulation): once a frame, the enabled 2D box colliders
// of active objects are checked for overlapping boxes (the object's position plus offset, size times its scale); when two
// start to overlap, each object gets OnTriggerEnter2D(the other collider), and OnTriggerExit2D when they part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Triggers2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Step()
        {
            List<BoxCollider2D> boxes = Engine.FindObjects(typeof(BoxCollider2D)).Cast<BoxCollider2D>().Where(b => b.enabled).ToList();
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].gameObject != boxes[j].gameObject && Overlap(boxes[i], boxes[j]))
                        now.Add((boxes[i], boxes[j]));
            HashSet<(BoxCollider2D, BoxCollider2D)> before = touching;
            touching = now;
            foreach ((BoxCollider2D a, BoxCollider2D b) in now)
                if (!before.Contains((a, b))) { Send(a, b, "OnTriggerEnter2D"); Send(b, a, "OnTriggerEnter2D"); }
            foreach ((BoxCollider2D a, BoxCollider2D b) in before)
                if (!now.Contains((a, b)) && !a.destroyed && !b.destroyed) { Send(a, b, "OnTriggerExit2D"); Send(b, a, "OnTriggerExit2D"); }
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Rect ra = Box(a), rb = Box(b);
            return ra.x < rb.x + rb.width && rb.x < ra.x + ra.width && ra.y < rb.y + rb.height && rb.y < ra.y + ra.height;
        }

        static Rect Box(BoxCollider2D box)
        {
            Vector3 scale = box.transform.lossyScale;
            Vector3 pos = box.transform.position;
            float w = Mathf.Abs(box.size.x * scale.x), h = Mathf.Abs(box.size.y * scale.y);
            return new Rect(pos.x + box.offset.x * scale.x - w / 2, pos.y + box.offset.y * scale.y - h / 2, w, h);
        }

        // The message goes to every enabled behaviour on the collider's object that has it.
        static void Send(Collider2D inTo, Collider2D inOther, string inMessage)
        {
            if (!inTo.gameObject.activeInHierarchy) return;
            foreach (Component c in inTo.gameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.isActiveAndEnabled || mb.destroyed) continue;
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(inMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider2D) }, null);
                    if (m == null) continue;
                    try { m.Invoke(mb, new object[] { inOther }); }
                    catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); }
                    break;
                }
            }
        }
    }
}

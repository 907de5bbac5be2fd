// Engine stand-in: what the host program (or a test) does in the engine's place: frames, input, the screen.
using System;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Runs one frame; Time.time and Time.deltaTime advance by step.</summary>
        public static void Frame(float step) { Engine.Frame(step); }

        /// <summary>Runs frames of the given step until the given seconds have passed.</summary>
        public static void Run(float seconds, float step = 0.05f)
        {
            for (float t = 0f; t < seconds; t += step) Engine.Frame(step);
        }

        /// <summary>Raises OnApplicationQuit on every script.</summary>
        public static void Quit() { Engine.Quit(); }

        /// <summary>Destroys the whole scene and restarts the clock.</summary>
        public static void Clear() { Engine.Clear(); }

        /// <summary>
        /// An object by its path from a root object, active or not; null when there is none. A part "name#N" is the
        /// N-th of that name (from 1) among the ones not destroyed; a part without it is the first.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            string rootName = parts[0];
            int n = Nth(ref rootName);
            foreach (GameObject root in Engine.Roots())
            {
                if (root.name != rootName || --n > 0) continue;
                Transform t = root.transform;
                for (int i = 1; t != null && i < parts.Length; i++)
                    if (parts[i].Length > 0) t = Child(t, parts[i]);
                if (t != null || n == 0) return t == null ? null : t.gameObject;
            }
            return null;
        }

        /// <summary>The N of a part "name#N" (the part becomes the name), or 0 for a part without it.</summary>
        static int Nth(ref string part)
        {
            int hash = part.LastIndexOf('#'), n;
            if (hash <= 0 || !int.TryParse(part.Substring(hash + 1), out n)) return 0;
            part = part.Substring(0, hash);
            return n;
        }

        static Transform Child(Transform parent, string part)
        {
            int n = Math.Max(1, Nth(ref part));
            foreach (Transform c in parent.Children)
                if (!c.mDestroyed && c.gameObject.name == part && --n == 0) return c;
            return null;
        }

        static GameObject Shown(string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new ArgumentException("no object at " + path);
            if (!go.activeInHierarchy) throw new InvalidOperationException("object is not shown: " + path);
            return go;
        }

        static PointerEventData Pointer(GameObject go)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            Vector3 p = go.transform.position;
            data.position = new Vector2(p.x, p.y);
            data.pointerPress = go;
            return data;
        }

        /// <summary>A click on the object: pointer down, up and click, each to the first handler up the tree.</summary>
        public static void Click(string path) { Click(Shown(path)); }

        public static void Click(GameObject go)
        {
            PointerEventData data = Pointer(go);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>A press held on the object (pointer down) until Release; frames run in between.</summary>
        public static void Press(string path)
        {
            GameObject go = Shown(path);
            ExecuteEvents.ExecuteHierarchy(go, Pointer(go), ExecuteEvents.pointerDownHandler);
        }

        /// <summary>The end of a press: pointer up and click.</summary>
        public static void Release(string path)
        {
            GameObject go = Shown(path);
            PointerEventData data = Pointer(go);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }

        static PointerEventData sHeld;

        /// <summary>A drag held over frames (a joystick): pointer down on the object, the drag begins and moves by (dx, dy); EndDrag lets go.</summary>
        public static void BeginDrag(string path, float dx, float dy)
        {
            GameObject go = Shown(path);
            PointerEventData data = Pointer(go);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.initializePotentialDrag);
            data.pointerDrag = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.beginDragHandler) ?? go;
            data.position += data.delta = new Vector2(dx, dy);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            sHeld = data;
        }

        /// <summary>The end of the held drag: end drag and pointer up.</summary>
        public static void EndDrag()
        {
            if (sHeld == null) throw new InvalidOperationException("no drag is held");
            PointerEventData data = sHeld;
            sHeld = null;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.ExecuteHierarchy(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>A drag from one object onto another.</summary>
        public static void Drag(string from, string to)
        {
            GameObject source = Shown(from), target = Shown(to);
            PointerEventData data = Pointer(source);
            ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.initializePotentialDrag);
            data.pointerDrag = ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.beginDragHandler) ?? source;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            Vector3 p = target.transform.position;
            data.position = new Vector2(p.x, p.y);
            data.pointerEnter = target;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>A finger on the screen where the main camera shows the world point, in the phase (Began, Moved, Ended); Canceled lifts it.</summary>
        public static void Touch(Vector3 world, TouchPhase phase)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            // as the engine simulates the mouse with touches, the mouse stays where the finger last was
            if (phase != TouchPhase.Canceled) Input.SetMousePosition(new Vector3(p.x, p.y, 0f));
            Input.SetTouches(phase == TouchPhase.Canceled ? null : new[] { new Touch { position = new Vector2(p.x, p.y), phase = phase } });
        }

        /// <summary>Typing a line into an input field: its text is set, then Return ends the editing.</summary>
        public static void Type(string path, string text)
        {
            GameObject go = Shown(path);
            InputField field = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
            if (field == null) throw new ArgumentException("no input field at " + path);
            field.text = text;
            Input.SetKey(KeyCode.Return, true);
            field.onEndEdit.Invoke(field.text);
            Input.SetKey(KeyCode.Return, false);
        }

        /// <summary>A key held down (down) or let go, for Input.GetKey, GetKeyDown and GetKeyUp.</summary>
        public static void Key(KeyCode key, bool down) { Input.SetKey(key, down); }

        /// <summary>The active UI objects under the canvases, indented by depth, with their texts (and colours not white) and shown sprites.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots())
                if (root.activeInHierarchy && root.GetComponent<Canvas>() != null) List(root, 0, sb, null);
            return sb.ToString();
        }

        /// <summary>
        /// The shown objects under the object at the path, listed as Screen lists the UI, each with its position and,
        /// where it has them, its sprite, animation, colour when not white, particles that play, a clip that plays and a
        /// body's velocity; more adds what the caller knows of an object (a map unit's tile).
        /// </summary>
        public static string World(string path, Func<GameObject, string> more)
        {
            StringBuilder sb = new StringBuilder();
            List(Shown(path), 0, sb, more ?? (go => ""));
            return sb.ToString();
        }

        static void List(GameObject go, int depth, StringBuilder sb, Func<GameObject, string> more)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            if (more != null) sb.Append(" at ").Append(go.transform.position).Append(more(go));
            foreach (Component c in go.Components)
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled || c is Renderer && !((Renderer)c).enabled) continue;
                if (c is Text) Tint(sb.Append(" \"").Append(((Text)c).text.Replace("\0", "")).Append('"'), ((Text)c).color);   // a NUL has no glyph
                else if (c is Image && ((Image)c).sprite != null) sb.Append(" <").Append(((Image)c).sprite.name).Append('>');
                else if (c is InputField) sb.Append(" [").Append(((InputField)c).text).Append(']');
                else if (c is Toggle) sb.Append(((Toggle)c).isOn ? " (on)" : " (off)");
                else if (more == null) continue;
                else if (c is SpriteRenderer)
                {
                    if (((SpriteRenderer)c).sprite != null) sb.Append(" <").Append(((SpriteRenderer)c).sprite.name).Append('>');
                    Tint(sb, ((SpriteRenderer)c).color);
                }
                else if (c is Renderer && ((Renderer)c).sharedMaterial != null) Tint(sb, ((Renderer)c).sharedMaterial.color);
                else if (c is Camera) Tint(sb, ((Camera)c).backgroundColor);
                else if (c is Animator) Animation(sb, (Animator)c);
                else if (c is Rigidbody && ((Rigidbody)c).velocity != Vector3.zero) sb.Append(" velocity ").Append(((Rigidbody)c).velocity);
                else if (c is ParticleSystem && ((ParticleSystem)c).emission.enabled) sb.Append(" particles");
                else if (c is AudioSource && ((AudioSource)c).isPlaying) sb.Append(" plays ").Append(((AudioSource)c).clip.name);
            }
            sb.Append('\n');
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) List(child.gameObject, depth + 1, sb, more);
        }

        /// <summary>An animator's state, and the whole and true parameters that the scripts set (what picks the state).</summary>
        static void Animation(StringBuilder sb, Animator animator)
        {
            if (animator.CurrentStateName != null) sb.Append(" anim ").Append(animator.CurrentStateName);
            foreach (AnimatorControllerParameter p in animator.parameters)
                if (p.type == AnimatorControllerParameterType.Int && animator.GetInteger(p.name) != 0) sb.Append(' ').Append(p.name).Append('=').Append(animator.GetInteger(p.name));
                else if (p.type == AnimatorControllerParameterType.Bool && animator.GetBool(p.name)) sb.Append(' ').Append(p.name);
        }

        /// <summary>A colour other than white (the default of a text, a sprite, a material).</summary>
        static StringBuilder Tint(StringBuilder sb, Color color)
        {
            return color == Color.white ? sb : sb.Append(' ').Append(color);
        }
    }
}

// The start's hands and eyes: runs one command a line (what a person does with the phone) between
// frames, then prints what a person would see.
//   tap <object> [method [argument]]  a button's persistent call: the public method of the named screen,
//                                     pop-up or object path (list rows and pages by index: UINewsList/scrollView/0);
//                                     without a method, the Button at the path is clicked
//   type <object> <field> <text>      types into that InputField and ends the edit (onEndEdit fires)
//   set <object> <field>[<i>] on|off  a Toggle
//   open <screen> [arguments]  popup <name> [arguments]   integers pass as int, [a,b] as string[],
//                                     Class:{json} as that message
//   back   wait <seconds>   show   quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    public sealed class Commands
    {
        readonly Scene scene;
        readonly TextWriter output;

        public Commands(Scene scene, TextWriter output)
        {
            this.scene = scene;
            this.output = output;
        }

        /// <summary>Runs one command line, the frames after it, and prints the screen. False: quit.</summary>
        public bool Run(string line)
        {
            string[] w = (line ?? string.Empty).Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            try
            {
                switch (w[0])
                {
                    case "quit": return false;
                    case "show": output.Write(Show()); return true;
                    case "wait": scene.Wait(float.Parse(w[1])); output.Write(Show()); return true;
                    case "back": Host.PressBack(); break;
                    case "tap": Tap(w[1], w.Length > 2 ? w[2] : null, w.Length > 3 ? w[3] : null); break;
                    case "type": Type(w[1], w[2], w.Length > 3 ? w[3] : string.Empty); break;
                    case "set": Set(w[1], w[2], w[3] == "on"); break;
                    case "open": UIManager.OpenUI(w[1], Args(line, 2)); break;
                    case "popup": PopUIManager.PopUI(w[1], Args(line, 2)); break;
                    default: output.WriteLine("? commands: tap type set open popup back wait show quit"); return true;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("! " + (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException ? e.Message : e.ToString()));
            }
            scene.Settle();
            output.Write(Show());
            return !Host.QuitRequested;
        }

        static object[] Args(string line, int skip)
        {
            var list = new List<object>();
            foreach (string a in line.Trim().Split(new[] { ' ' }, skip + 1, StringSplitOptions.RemoveEmptyEntries).Skip(skip).SelectMany(r => Split(r)))
            {
                int n;
                int brace = a.IndexOf(":{");
                if (int.TryParse(a, out n)) list.Add(n);
                else if (a == "null") list.Add(null);
                else if (a.StartsWith("[") && a.EndsWith("]")) list.Add(a.Trim('[', ']').Split(','));
                else if (brace > 0) list.Add(Json(typeof(UIBase).Assembly.GetType(a.Substring(0, brace)), a.Substring(brace + 1)));
                else list.Add(a);
            }
            return list.ToArray();
        }

        /// <summary>Splits on spaces outside braces, so a JSON argument may hold spaces.</summary>
        static IEnumerable<string> Split(string s)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || s[i] == ' ' && depth == 0)
                {
                    if (i > start) yield return s.Substring(start, i - start);
                    start = i + 1;
                }
                else if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
            }
        }

        static object Json(System.Type t, string json)
        {
            MethodInfo m = typeof(JsonUtility).GetMethods().First(x => x.Name == "FromJson" && x.IsGenericMethodDefinition);
            return Prefabs.Call(m.MakeGenericMethod(t), null, json);
        }

        /// <summary>Calls method (with its argument converted) on the object at path, or clicks its Button.</summary>
        public static void Tap(string path, string method, string arg)
        {
            GameObject go = Resolve(path);
            if (method == null)
            {
                go.GetComponent<Button>().onClick.Invoke();
                return;
            }
            int n = arg == null ? 0 : 1;
            foreach (MonoBehaviour mb in Components(go))
            {
                MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == n);
                if (m == null) continue;
                object[] a = n == 0 ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
                Prefabs.Call(m, mb, a);
                return;
            }
            throw new ArgumentException("no public " + method + " with " + n + " argument(s) on " + path);
        }

        /// <summary>Types text into the InputField field (or child) of the object at path and ends the edit.</summary>
        public static void Type(string path, string field, string text)
        {
            InputField f = Member<InputField>(Resolve(path), field);
            f.text = text;
            f.onEndEdit.Invoke(text);
        }

        /// <summary>Turns the Toggle field "toggles[1]" (or child) of the object at path on or off.</summary>
        public static void Set(string path, string field, bool on)
        {
            Member<Toggle>(Resolve(path), field).isOn = on;
        }

        static object Convert(string s, System.Type t)
        {
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(object)) return s;
            return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        static T Member<T>(GameObject go, string name) where T : Component
        {
            string field = name, index = null;
            int b = name.IndexOf('[');
            if (b > 0) { field = name.Substring(0, b); index = name.Substring(b + 1).TrimEnd(']'); }
            foreach (MonoBehaviour mb in Components(go))
            {
                FieldInfo f = mb.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                object v = f.GetValue(mb);
                if (index != null) v = ((Array)v).GetValue(int.Parse(index));
                if (v is T) return (T)v;
            }
            GameObject c = Resolve(path: go.name, from: go, rest: field + index);
            return c.GetComponent<T>();
        }

        static IEnumerable<MonoBehaviour> Components(GameObject go)
        {
            return go.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.gameObject == go);
        }

        /// <summary>
        /// The active object at "Name/child/…": Name is a screen, pop-up (its "(Clone)" may be left
        /// off) or any active object; a number picks the list row showing that data row.
        /// </summary>
        public static GameObject Resolve(string path)
        {
            string[] s = path.Split(new[] { '/' }, 2);
            GameObject go = Host.AllGameObjects.FirstOrDefault(g => g && g.activeInHierarchy && (g.name == s[0] || g.name == s[0] + "(Clone)"));
            if (!go) throw new ArgumentException("nothing named " + s[0] + " is shown");
            return s.Length == 1 ? go : Resolve(path, go, s[1]);
        }

        static GameObject Resolve(string path, GameObject from, string rest)
        {
            GameObject go = from;
            foreach (string seg in rest.Split('/'))
            {
                int row;
                ScrollViewLoopUse list = go.GetComponent<ScrollViewLoopUse>();
                PageView pages = go.GetComponent<PageView>();
                GameObject next = null;
                if (int.TryParse(seg, out row) && list && list.Items != null)
                    next = list.Items.Where(i => i && i.gameObject.activeInHierarchy && i.RealIndex == row).Select(i => i.gameObject).FirstOrDefault();
                else if (int.TryParse(seg, out row) && pages)
                    next = pages.Items.Where(i => i && i.gameObject.activeInHierarchy && i.RealIndex == row).Select(i => i.gameObject).FirstOrDefault();
                else
                {
                    Transform t = go.transform.Find(seg);
                    next = t ? t.gameObject : go.GetComponentsInChildren<Transform>(true).Where(x => x.name == seg).Select(x => x.gameObject)
                        .OrderBy(x => x.activeInHierarchy ? 0 : 1).FirstOrDefault();
                }
                if (!next) throw new ArgumentException("no " + seg + " in " + path);
                go = next;
            }
            return go;
        }

        /// <summary>What a person would see: the top screen and open pop-ups with their texts, the dialog, the toast.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            string top = UIManager.GetCurrShowUIName();
            sb.AppendLine("== " + (top ?? "(no screen)"));
            GameObject screen = UIManager.Self ? UIManager.Self.GetComponentsInChildren<UIBase>().Where(u => u.name == top).Select(u => u.gameObject).FirstOrDefault() : null;
            if (screen) Texts(sb, screen, "  ");
            if (PopUIManager.Self)
                foreach (PopUIBase p in PopUIManager.Self.Layer.GetComponentsInChildren<PopUIBase>())
                {
                    sb.AppendLine("-- pop-up " + p.name.Replace("(Clone)", string.Empty));
                    Texts(sb, p.gameObject, "  ");
                }
            MessageBox mb = MessageBox.Self;
            if (mb && mb.rtMsgBoxPnl.gameObject.activeInHierarchy)
                sb.AppendLine("-- dialog: " + Join(mb.txtTitle.text, mb.txtInfo.text)
                    + (mb.ConfirmBtn.gameObject.activeSelf ? " [" + mb.txtConfirm.text + "]" : string.Empty)
                    + (mb.CancelBtn.gameObject.activeSelf ? " [" + mb.txtCancel.text + "]" : string.Empty));
            if (mb && mb.rtOnlyTxt.gameObject.activeInHierarchy)
                sb.AppendLine("-- toast: " + mb.txtOnlytext.text);
            if (ForceUpdateVerBox.Self && ForceUpdateVerBox.Self.gameObject.activeInHierarchy)
            {
                sb.AppendLine("-- update box");
                Texts(sb, ForceUpdateVerBox.Self.gameObject, "  ");
            }
            if (LoadingPanel.IsShow()) sb.AppendLine("-- loading");
            return sb.ToString();
        }

        static string Join(string a, string b)
        {
            return string.IsNullOrEmpty(a) ? b : a + " / " + b;
        }

        static void Texts(StringBuilder sb, GameObject root, string indent)
        {
            foreach (Text t in root.GetComponentsInChildren<Text>(false))
                if (!string.IsNullOrEmpty(t.text))
                    sb.AppendLine(indent + Path(t.transform, root.transform) + ": " + t.text);
            foreach (InputField f in root.GetComponentsInChildren<InputField>(false))
                sb.AppendLine(indent + Path(f.transform, root.transform) + " [input]: " + f.text);
        }

        static string Path(Transform t, Transform root)
        {
            string p = t.name;
            for (t = t.parent; t && t != root; t = t.parent) p = t.name + "/" + p;
            return p;
        }
    }
}

// The start's prefabs: Unity loads each screen from a prefab made in its editor; none is in the
// repository, so each is built here from its script. A prefab is a GameObject named like the prefab
// with the screen's component; each serialized field of that component (public or [SerializeField],
// declared on its class or its bases in src) that holds a component or a GameObject gets a child of
// the field's name carrying it, filled the same way. What the scripts can't tell is in Table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.StandIn;

namespace Player
{
    public static class Prefabs
    {
        /// <summary>
        /// Per prefab or per class (applied wherever the class is built), tokens split by ';':
        /// #Class  the prefab's class when its name differs    -field  left unset    -head  no [HeadPart]/[BodyPart]
        /// field=N  array length (default 1)                    field@path  the field's child goes under path (# = element index)
        /// field=>path  references the object at path from the prefab root    &amp;Comp  a component beside this one
        /// field>Item[+Comp][,V][,WxH]  a list template (the field, or its TempItem) carrying Item (V: vertical; default size 1000x250 or 300x1000)
        /// path!Method  the Toggle/InputField/Button at path calls Method of the nearest component up that has it
        ///   (Toggle: onValueChanged, radio among its marked siblings with *; InputField: onEndEdit, ~ for onValueChanged)
        /// +a/b:Comp  named children the code finds with Find/FindChild, {i..j} repeats
        /// path:Text/text=...  that Text shows it (art and labels are otherwise blank)
        /// path/pos=x,y,z  the object at path sits there (localPosition)
        /// </summary>
        public static readonly Dictionary<string, string> Table = new Dictionary<string, string>
        {
            // screens (UIs/)
            ["UIMain"] = "-head;newsCountTxt@newsCountPnl",
            ["UICharge"] = "toggles=2;toggles0!OnChangeValue0*;toggles1!OnChangeValue1*;sprGoldList=4;sprCardList=3;scrollView>UIChargeItem",
            ["UIVideoTest"] = "+testpanel/Select{0..3}:Button/rimg:Image;+testpanel/Select{0..3}/wimg:Image;+testpanel/Select{0..3}/Info:Text;+testpanel/Select{0..3}/Idx:Text",
            ["UISetup"] = "imgRotater@clearCachePnl;soundToggle!EnableSound",
            ["UICommonRecord"] = "scrollView>UIChargeRecordItem,V",
            ["UIBindPhone"] = "getCodeTxt@GetCodeBTN;+GetCodeBTN/getCodeTxt:Countdown;countdown=>GetCodeBTN/getCodeTxt",
            ["UIARWordsList"] = "toggles=2;toggles0!OnChangeValue0*;toggles1!OnChangeValue1*;scrollView>UIARWordsListItem,V",
            ["UIRecommendList"] = "inputField!OnEditEnd;inputField~OnEditChangeValue;scrollView>UIRecommendListItem,V",
            ["UIPay"] = "payBtn=3;payBtn@[BodyPart]",
            ["UIChildrenVideoList"] = "toggles=2;toggles0!OnChangeValue0*;toggles1!OnChangeValue1*;scrollView>UIChildrenVideoListItem,V",
            ["UINewsList"] = "toggles=2;toggles0!OnChangeValue0*;toggles1!OnChangeValue1*;scrollView>UINewsListItem,V",
            ["UIChildrenVideoClassify"] = "scrollView>UIChildrenVideoClassifyItem",
            ["UIARWordsClassify"] = "scrollView>UIARWordsClassifyItem",
            ["UIMoreVideoClassify"] = "",
            ["UIChildEducation"] = "inputField!OnEditEnd;scrollView>UIChildEducationItem,V",
            ["UIQRCodeScanner"] = "",
            ["UIMoreVideoList"] = "scrollView>UIMoreVideoListItem,V",
            ["UIMoreVideoSearchList"] = "inputField!OnEditEnd;inputField~OnEditChangeValue;scrollView>UIMoreVideoSearchListItem,V",
            ["UIPostnews"] = "#UIPostNews;+[BodyPart]/PhotosPanel/Item{0..4}/Image:Image;+[BodyPart]/PhotosPanel/Item{0..4}/Add_BTN:Button;+[BodyPart]/PhotosPanel/Item{0..4}/Del_BTN:Button;Title_InputField@[BodyPart];Info_InputField@[BodyPart]",
            ["UIUserInfo"] = "SchoolName@SchoolNameObj;SchollAddr@SchollAddrObj",
            ["UIAboutUs"] = "btnWX1@btnPnl;btnWX2@btnPnl;btnSina@btnPnl;ImgQR=>webImgQR",
            ["UIResetPassword"] = "+[BodyPart]/Step1;+[BodyPart]/Step2;PhoneNumber_InputField@[BodyPart]/Step1;Code_InputField@[BodyPart]/Step1;GetCodeBTN@[BodyPart]/Step1;getCodeTxt@[BodyPart]/Step1/GetCodeBTN;+[BodyPart]/Step1/GetCodeBTN/getCodeTxt:Countdown;countdown=>[BodyPart]/Step1/GetCodeBTN/getCodeTxt;Password1_InputField@[BodyPart]/Step2;Password2_InputField@[BodyPart]/Step2",
            ["UIRegister"] = "+[BodyPart]/Step1;+[BodyPart]/Step2;PhoneNumber_InputField@[BodyPart]/Step1;Code_InputField@[BodyPart]/Step1;GetCodeBTN@[BodyPart]/Step1;getCodeTxt@[BodyPart]/Step1/GetCodeBTN;+[BodyPart]/Step1/GetCodeBTN/getCodeTxt:Countdown;countdown=>[BodyPart]/Step1/GetCodeBTN/getCodeTxt;Password1_InputField@[BodyPart]/Step2;Password2_InputField@[BodyPart]/Step2",
            ["UINews"] = "leftGoodNewsCountTxt@goodNewsCountPnl;newsCountTxt@newsCountPnl",
            ["UIToolTester"] = "",
            ["UISavePhoto"] = "",
            ["UINewsFullInfo"] = "imgInfo@scrollRect/Viewport/Content;txtInfo@scrollRect/Viewport/Content;pageView@scrollRect/Viewport/Content;pageView>UIImageViewerItem,1000x600",
            // screens that had no prefab nor class in the scripts' first form (their classes are in src too)
            ["UILogin"] = "",
            ["UICommonSearchList"] = "inputField!OnEditEnd;inputField~OnEditChangeValue;scrollView>UIChildrenVideoListItem,V",
            ["UIImageViewer"] = "pageView>UIImageViewerItem,1000x1000",
            ["UIGoldInstruction"] = "#UIBase;[BodyPart]/txtInfo:Text/text=龙币是应用里的虚拟货币，充值、每日签到和分享都能获得龙币。观看和下载视频、解锁AR单词时按标价扣除龙币。",
            ["UILocalVideoList"] = "TempItem>Button+Text,V",
            // modules (Modules/)
            ["ARWordModule"] = "-head;+Gestures:ClickOnInteractiveObj;+Gestures:ClickOnInteractiveBase;autoHideBtns=2;txtdiban@autoHideBtns0;opObj/pos=0,0,3",
            ["TakePhotoModule"] = "-head",
            ["ARWordQRScanModule"] = "-head;showImg@rtImageScanler",
            // pop-ups (PopUIs/)
            ["PopUIMessageList"] = "uiPositions=2",
            ["PopUIParentalControl"] = "+[MainPanel]/ItemPanel/Item1 ({0..2}):Button/Title:Text;+[MainPanel]/NumberPanel/Number1 ({0..9}):Button/Title:Text",
            ["PopUINoticeboard"] = "scrollText@[MainPanel]",
            ["PopUISignin"] = "+[MainPanel]/ItemPanel1/Item{1..4}/Title:Text;+[MainPanel]/ItemPanel1/Item{1..4}/Image:Image;+[MainPanel]/ItemPanel1/Item{1..4}/Btn:Button;+[MainPanel]/ItemPanel2/Item{5..7}/Title:Text;+[MainPanel]/ItemPanel2/Item{5..7}/Image:Image;+[MainPanel]/ItemPanel2/Item{5..7}/Btn:Button;descTxt@[MainPanel];signedTagTxt@[MainPanel]",
            ["PopUIResttime"] = "+[MainPanel]/ItemPanel/Item1 ({0..4}):Button/Title:Text",
            ["PopUIShare"] = "descTxt@[MainPanel]",
            // parts wherever they are built
            ["UIBase"] = "-specifyParent",
            ["PopMsgUIData"] = "title@pnl;linkObj@pnl;scrollText@pnl",
            ["ScrollViewText"] = "&ScrollRect;Viewport/Content/targetTxt:Text/text=…;targetTxt@Viewport/Content;scrollRect=>.",
            ["HistoryPanel"] = "+Item{0..9}:ButtonAspectFitText",
            ["ButtonAspectFitText"] = "&Button;&Text;contentTxt=>.;selfRT=>.",
            ["UIChildrenVideoListItem"] = "oneItem=3;imgs=3;names=3;imgs@oneItem#;names@oneItem#",
            ["UIARWordsListItem"] = "oneItem=3;imgs=3;names=3;imgs@oneItem#;names@oneItem#",
            ["UIChildrenVideoClassifyItem"] = "img1@pnl1;new1@pnl1",
            ["UIMoreVideoClassifyItem"] = "img1@pnl1;new1@pnl1",
            ["UIRecommendListItem"] = "toggleBox!OnChangeValue",
            ["UIChargeItem"] = "txtPrice2@pnlPrice2;txtPrice3@pnlPrice3",
            ["STCamDeviceController"] = "+CanvasScaler:CanvasScaler",
            ["ClickOnInteractiveObj"] = "arCam=>ARCamera;bindInterObj=>opObj",
            ["ClickOnInteractiveBase"] = "arCam=>ARCamera",
            ["InteractiveLuobotu"] = "&AudioSource",
            ["WebImage"] = "&Image",
            ["Countdown"] = "&Text",
            ["AutoFitFontSize"] = "&Text",
            ["AspectFullScreenImage"] = "&Image",
            ["FrameAnimationSprite"] = "&Image",
            ["ImgPageIdx"] = "&Button;btnCheck=>.",
            ["ScrollViewLoopUse"] = "&ScrollRect",
            ["PageView"] = "&ScrollRect",
            ["ImgPageIdxPanel"] = "TempItem>ImgPageIdx,40x40",
            // the scene's parts (Scene)
            ["MessageBox"] = "rtMsgBox@rtMsgBoxPnl;txtTitle@rtMsgBoxPnl/rtMsgBox;txtInfo@rtMsgBoxPnl/rtMsgBox;ConfirmBtn@rtMsgBoxPnl/rtMsgBox;CancelBtn@rtMsgBoxPnl/rtMsgBox;txtConfirm@rtMsgBoxPnl/rtMsgBox/ConfirmBtn;txtCancel@rtMsgBoxPnl/rtMsgBox/CancelBtn;txtOnlytext@rtOnlyTxt",
            ["ForceUpdateVerBox"] = "txtInfo@rtMsgBox;txtPro@rtMsgBox;ConfirmBtn@rtMsgBox;CancelBtn@rtMsgBox;txtConfirm@rtMsgBox/ConfirmBtn;txtCancel@rtMsgBox/CancelBtn",
            ["FastChargePnl"] = "saleObj@btnCharge",
            ["FrameAniPlayer"] = "frameAniDatas=3",
            ["FrameAniData"] = "sprList=2",
            ["LocalAudioPlayer"] = "ACBGs=3;ACEFTs=2",
            ["UIAppQuiter"] = "+pnlQuitTmp",
        };

        /// <summary>Every screen, module and pop-up name the scripts open (UIMain is the scene's).</summary>
        public static readonly string[] Opened =
        {
            "UICharge", "UIVideoTest", "UISetup", "UICommonRecord", "UISavePhoto", "UIBindPhone", "UIARWordsList",
            "UIRecommendList", "UIPay", "UIChildrenVideoList", "UINewsList", "UIChildrenVideoClassify", "UIARWordsClassify",
            "UIMoreVideoClassify", "UIChildEducation", "UIQRCodeScanner", "UIMoreVideoList", "UIMoreVideoSearchList",
            "UIPostnews", "UINewsFullInfo", "UIUserInfo", "UIAboutUs", "UIResetPassword", "UIRegister", "UINews",
            "UIToolTester", "UILogin", "UICommonSearchList", "UIImageViewer", "UIGoldInstruction", "UILocalVideoList",
            "ARWordModule", "TakePhotoModule", "ARWordQRScanModule",
            "PopUIMessageList", "PopUIParentalControl", "PopUINoticeboard", "PopUISignin", "PopUIResttime", "PopUIShare",
        };

        static readonly Assembly Scripts = typeof(UIBase).Assembly;
        static GameObject root;
        static List<Action> links;

        /// <summary>Where the scripts load a prefab from: WebResources maps "X/name.prefab" to "prefabs/X/name".</summary>
        public static string ResourcePath(string name)
        {
            return "prefabs/" + (name.Contains("Module") ? "Modules/" : name.StartsWith("PopUI") ? "PopUIs/" : "UIs/") + name;
        }

        /// <summary>The prefabs that can be built: those whose class is written.</summary>
        public static IEnumerable<string> Names
        {
            get { return Opened.Where(n => ScriptType(n) != null); }
        }

        /// <summary>The class a prefab carries, or null while it is not written.</summary>
        public static Type ScriptType(string name)
        {
            return Find(Tokens(name).Where(t => t.StartsWith("#")).Select(t => t.Substring(1)).FirstOrDefault() ?? name);
        }

        /// <summary>Builds every prefab whose class exists and registers it with the host. Returns their names.</summary>
        public static List<string> Register()
        {
            var names = Names.ToList();
            foreach (string name in names) Build(name, null, ResourcePath(name));
            return names;
        }

        /// <summary>
        /// A GameObject named like the prefab with its class, filled from its fields and the table,
        /// under parent; with a resource path it is first handed to the host as that prefab (an asset
        /// outside the scene, so its scripts never run; Instantiate makes live copies, as Unity's does).
        /// </summary>
        public static GameObject Build(string name, Transform parent, string resource = null)
        {
            Type type = ScriptType(name);
            GameObject go = Child(parent, name);
            if (resource != null) Host.RegisterResource(resource, go);
            if (name.StartsWith("PopUI"))
                Path(go, "[MainPanel]/[Close]:Button");
            else if (!Tokens(name).Contains("-head") && typeof(UIBase).IsAssignableFrom(type))
                foreach (string p in new[] { "[HeadPart]/[Back]:Button", "[HeadPart]/[Title]:Text", "[HeadPart]/[Help]:Button", "[BodyPart]" })
                    Path(go, p);
            Linked(go, () => Fill(Add(go, type), go, Tokens(name)));
            return go;
        }

        /// <summary>Fills a component built as a part of the scene (Scene), by its class's table row.</summary>
        public static void FillPart(Component c)
        {
            Linked(c.gameObject, () => Fill(c, c.gameObject, new List<string>()));
        }

        static void Linked(GameObject r, Action build)
        {
            GameObject outer = root; List<Action> outerLinks = links;
            root = r; links = new List<Action>();
            build();
            foreach (Action a in links) a();
            root = outer; links = outerLinks;
        }

        static List<string> Tokens(string name)
        {
            string row;
            var list = new List<string>();
            if (Table.TryGetValue(name, out row))
                foreach (string t in row.Split(';'))
                    if (t.Length > 0) list.AddRange(Expand(t));
            return list;
        }

        static IEnumerable<string> Expand(string t)
        {
            int a = t.IndexOf('{');
            if (a < 0) { yield return t; yield break; }
            int b = t.IndexOf('}', a);
            string[] r = t.Substring(a + 1, b - a - 1).Split(new[] { ".." }, StringSplitOptions.None);
            for (int i = int.Parse(r[0]); i <= int.Parse(r[1]); i++)
                foreach (string s in Expand(t.Substring(0, a) + i + t.Substring(b + 1))) yield return s;
        }

        static string Arg(List<string> tokens, string prefix)
        {
            return tokens.Where(x => x.StartsWith(prefix)).Select(x => x.Substring(prefix.Length)).FirstOrDefault();
        }

        /// <summary>
        /// Fills the serialized fields of target (a component, or a [Serializable] object held by one)
        /// whose objects hang under go, by its class's rows and the extra tokens.
        /// </summary>
        static void Fill(object target, GameObject go, List<string> extra)
        {
            var tokens = new List<string>(extra);
            var chain = new List<Type>();
            for (Type t = target.GetType(); t != null && t.Assembly == Scripts; t = t.BaseType) chain.Add(t);
            foreach (Type t in chain) tokens.AddRange(Tokens(t.Name));
            tokens = tokens.Distinct().ToList();
            foreach (string t in tokens)
            {
                if (t.StartsWith("&")) GetOrAdd(go, Find(t.Substring(1)));
                else if (t.StartsWith("+")) Path(go, t.Substring(1));
                else if (t.Contains("/text=")) Path(go, t.Substring(0, t.IndexOf("/text="))).GetComponent<Text>().text = t.Substring(t.IndexOf("/text=") + 6);
                else if (t.Contains("/pos=")) { float[] v = t.Substring(t.IndexOf("/pos=") + 5).Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray(); Path(go, t.Substring(0, t.IndexOf("/pos="))).transform.localPosition = new Vector3(v[0], v[1], v[2]); }
            }
            if (target is ScrollRect) Scroll((ScrollRect)target);
            if (target is InputField) ((InputField)target).placeholder = Path(go, "Placeholder:Text").GetComponent<Text>();
            if (target is WebImage) go.GetComponent<Image>().sprite = (Sprite)Asset(typeof(Sprite));   // the placeholder art
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft;
                    if (tokens.Contains("-" + f.Name) || Kind(et) == 0) continue;
                    string link = Arg(tokens, f.Name + "=>"), place = Arg(tokens, f.Name + "@");
                    if (link != null)
                    {
                        FieldInfo lf = f; object tg = target; GameObject from = link == "." ? go : root;
                        links.Add(() => lf.SetValue(tg, lf.FieldType == typeof(GameObject) ? (object)Path(from, link) : Get(link == "." ? go : Path(from, link), lf.FieldType)));
                    }
                    else if (ft.IsArray)
                    {
                        string len = tokens.FirstOrDefault(x => x.StartsWith(f.Name + "=") && !x.StartsWith(f.Name + "=>"));
                        int n = len == null ? 1 : int.Parse(len.Substring(f.Name.Length + 1));
                        Array arr = Array.CreateInstance(et, n);
                        for (int i = 0; i < n; i++)
                            arr.SetValue(Value(et, go, f.Name + i, place == null ? null : place.Replace("#", i.ToString())), i);
                        f.SetValue(target, arr);
                    }
                    else
                        f.SetValue(target, Value(ft, go, f.Name, place));
                    string sv = Arg(tokens, f.Name + ">");
                    if (sv != null) Template(f.GetValue(target), sv);
                }
            foreach (string t in tokens)
            {
                int m = t.IndexOfAny(new[] { '!', '~' });
                if (m <= 0 || t.StartsWith("-") || t.Contains("/text=") || t.Contains("/pos=")) continue;
                Wire w = Path(go, t.Substring(0, m)).AddComponent<Wire>();
                w.method = t.Substring(m + 1).TrimEnd('*');
                w.radio = t.EndsWith("*");
                w.onChange = t[m] == '~';
            }
        }

        /// <summary>0: not built here; 1: an object or component; 2: an asset; 3: a [Serializable] class of the scripts.</summary>
        static int Kind(Type t)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return t.IsAbstract ? 0 : 1;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return 2;
            if (t.Assembly == Scripts && t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.GetCustomAttribute<SerializableAttribute>() != null) return 3;
            return 0;
        }

        /// <summary>The value of one field or array element: a child carrying the component, a blank asset, a filled [Serializable] object.</summary>
        static object Value(Type t, GameObject go, string name, string place)
        {
            int kind = Kind(t);
            if (kind == 2) return Asset(t);
            GameObject c = place != null ? Path(go, place + "/" + name) : Path(go, name);
            if (kind == 3)
            {
                object o = Activator.CreateInstance(t);
                Fill(o, c, new List<string>());
                return o;
            }
            return t == typeof(GameObject) ? (object)c : GetOrAdd(c, t);
        }

        /// <summary>
        /// A list's template item (a RectTransform field, or the TempItem of a ScrollViewLoopUse or
        /// PageView field): its components ("A+B"), the size the list lays out by, and its direction.
        /// </summary>
        static void Template(object value, string spec)
        {
            string[] p = spec.Split(',');
            bool vertical = p.Contains("V");
            string size = p.Skip(1).FirstOrDefault(x => x.Contains("x"));
            RectTransform item = value as RectTransform ?? (RectTransform)value.GetType().GetField("TempItem").GetValue(value);
            var sv = value as ScrollViewLoopUse;
            if (sv) sv.arrangeType = vertical ? ScrollViewLoopUse.ArrangeType.Vertical : ScrollViewLoopUse.ArrangeType.Horizontal;
            ScrollRect sr = value is RectTransform ? null : ((Component)value).GetComponent<ScrollRect>();
            if (sr) item.SetParent(sr.content, false);
            item.sizeDelta = size != null ? new Vector2(float.Parse(size.Split('x')[0]), float.Parse(size.Split('x')[1]))
                : vertical ? new Vector2(1000, 250) : new Vector2(300, 1000);
            foreach (string c in p[0].Split('+')) GetOrAdd(item.gameObject, Find(c));
        }

        /// <summary>A scroll rect's viewport and content, with a size, since scroll views wait for one.</summary>
        static void Scroll(ScrollRect sr)
        {
            GameObject vp = Path(sr.gameObject, "Viewport"), ct = Path(vp, "Content");
            sr.viewport = Rect(vp);
            sr.content = Rect(ct);
            Rect(sr.gameObject).sizeDelta = new Vector2(1000, 1000);
            sr.viewport.sizeDelta = new Vector2(1000, 1000);
        }

        static UnityEngine.Object Asset(Type t)
        {
            UnityEngine.Object o;
            if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new UnityEngine.Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else if (t.IsAbstract) return null;
            else try { o = (UnityEngine.Object)Activator.CreateInstance(t, true); } catch (MissingMethodException) { return null; }
            o.name = "blank";
            return o;
        }

        static Type Find(string cls)
        {
            return Scripts.GetType(cls) ?? typeof(Button).Assembly.GetType("UnityEngine.UI." + cls) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + cls);
        }

        /// <summary>Makes (or finds) the children along "a:Comp/b:Comp" and returns the last.</summary>
        public static GameObject Path(GameObject go, string path)
        {
            foreach (string seg in path.Split('/'))
            {
                string[] p = seg.Split(':');
                Transform t = go.transform.Find(p[0]);
                go = t ? t.gameObject : Child(go.transform, p[0]);
                if (p.Length > 1) GetOrAdd(go, Find(p[1]));
            }
            return go;
        }

        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            if (parent) go.transform.SetParent(parent, false);
            Rect(go);
            return go;
        }

        internal static RectTransform Rect(GameObject go)
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            return rt ? rt : go.AddComponent<RectTransform>();
        }

        /// <summary>The component of type t on go, added and filled if missing.</summary>
        static Component GetOrAdd(GameObject go, Type t)
        {
            Component c = Get(go, t);
            if (c) return c;
            c = Add(go, t);
            if (t.Assembly == Scripts || c is ScrollRect || c is InputField) Fill(c, go, new List<string>());
            return c;
        }

        static readonly MethodInfo AddT = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition);
        static readonly MethodInfo GetT = typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);

        public static Component Add(GameObject go, Type t)
        {
            return (Component)Call(AddT.MakeGenericMethod(t), go);
        }

        public static Component Get(GameObject go, Type t)
        {
            return (Component)Call(GetT.MakeGenericMethod(t), go);
        }

        internal static object Call(MethodInfo m, object o, params object[] a)
        {
            try { return m.Invoke(o, a); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }

    /// <summary>
    /// A prefab's persistent call on a Toggle, InputField or Button: what Unity's editor stores in
    /// onValueChanged / onEndEdit / onClick. It calls the method on the nearest component up the
    /// hierarchy that has it. A radio toggle turns its marked siblings off first, as a ToggleGroup does.
    /// </summary>
    public sealed class Wire : MonoBehaviour
    {
        public string method;
        public bool radio;
        public bool onChange;
        bool wired;

        void Awake() { Hook(); }
        void OnEnable() { Hook(); }

        void Hook()
        {
            if (wired) return;
            wired = true;
            Toggle t = GetComponent<Toggle>();
            InputField f = GetComponent<InputField>();
            Button b = GetComponent<Button>();
            if (t) t.onValueChanged.AddListener(on => { if (on && radio) Others(false); Call(); });
            else if (f && onChange) f.onValueChanged.AddListener(s => Call());
            else if (f) f.onEndEdit.AddListener(s => Call());
            else if (b) b.onClick.AddListener(Call);
        }

        void Others(bool on)
        {
            Transform p = transform.parent;
            for (int i = 0; p && i < p.childCount; i++)
            {
                Wire w = p.GetChild(i).GetComponent<Wire>();
                Toggle t = p.GetChild(i).GetComponent<Toggle>();
                if (w && w != this && w.radio && t && t.isOn != on) t.isOn = on;
            }
        }

        void Call()
        {
            for (Transform t = transform; t; t = t.parent)
                foreach (MonoBehaviour mb in t.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (mb is Wire || mb.transform != t) continue;
                    MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                    if (m != null) { Prefabs.Call(m, mb); return; }
                }
            Debug.Log("Wire: no " + method + " above " + name);
        }
    }
}

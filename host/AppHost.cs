// The Unity player's part: sets the application's paths, registers the scene builders, runs frames
// and carries out the typed commands (see README) as a phone and the player would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRStandardAssets.Utils;

namespace Host
{
    /// <summary>
    /// Runs the app in-process. The constructor points Application's paths at a data folder and at
    /// the host's own folder, then registers the scene builders. Each command runs one or more
    /// fixed-length frames through Engine, and every log line and command answer lands in Output
    /// and goes to Print.
    /// </summary>
    public class AppHost
    {
        /// <summary>
        /// Fixed frame length of one thirtieth of a second. It is passed to every Engine.RunFrame
        /// and is used to turn wait seconds into a frame count.
        /// </summary>
        public const float Step = 1f / 30f;
        /// <summary>
        /// When false, frames run back to back with no sleeping, so a wait of ten seconds ends as
        /// fast as 300 frames can run.
        /// </summary>
        readonly bool realTime;
        readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Target end of the next frame, in stopwatch milliseconds; it only moves when realTime is
        /// set.
        /// </summary>
        double nextTick;
        /// <summary>
        /// The object the gaze pointer is on, kept so the next Gaze can send it the exit before
        /// entering another.
        /// </summary>
        GameObject gazed;

        /// <summary>Every line the app logs and every answer to a command.</summary>
        public readonly List<string> Output = new List<string>();
        /// <summary>
        /// Called with each line after it is stored in Output; the default does nothing.
        /// </summary>
        public Action<string> Print = s => { };

        public AppHost(string dataDir, bool testEnv, bool realTime)
        {
            this.realTime = realTime;
            // Engine is reset before the log hook and the paths are set, so each new host starts
            // from a fresh engine state.
            Engine.Reset();
            // Routes every app log line through Say, so app logs and command answers share Output
            // in the order they happen.
            Engine.LogWritten = Say;
            string here = AppContext.BaseDirectory;
            // The data folder is made absolute and created up front, so the app can write into it
            // from its first frame.
            Application.persistentDataPath = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Application.persistentDataPath);
            Application.dataPath = Path.Combine(here, "app.apk");
            Application.streamingAssetsPath = Path.Combine(here, "StreamingAssets");
            // Starts with no webcam image; the webcam command can set one later.
            WebCamTexture.SetImage(null);
            Scenes.Register(testEnv);
        }

        void Say(string line)
        {
            // Adding to Output happens under a lock on Output; Print runs outside the lock.
            lock (Output) Output.Add(line);
            Print(line);
        }

        /// <summary>
        /// Set by the quit command or by the app itself; Wait and Execute both stop on it.
        /// </summary>
        public bool Quit { get { return Engine.quitRequested; } }

        public void Load(int scene)
        {
            SceneManager.LoadScene(scene);
            // Applies the queued load at once, so the scene's objects exist before the next
            // command looks for them.
            SceneManager.LoadNow();
        }

        /// <summary>One frame; at real time the host keeps 30 frames a second.</summary>
        public void Frame()
        {
            Engine.RunFrame(Step);
            if (!realTime) return;
            // Moves the target on by one 33.3 ms step but never lets it fall more than 100 ms
            // behind the clock. Example: with the target at 1000 and the clock at 1500 after a
            // stall, the new target is max(1033.3, 1400) = 1400, so there is no sleep. The host
            // then catches up about 100 ms of frames instead of rushing through fifteen.
            nextTick = Math.Max(nextTick + Step * 1000, clock.Elapsed.TotalMilliseconds - 100);
            double wait = nextTick - clock.Elapsed.TotalMilliseconds;
            // The target is absolute, so the milliseconds lost when the wait is cut to an int do
            // not add up over many frames.
            if (wait > 0) Thread.Sleep((int)wait);
        }

        public void Wait(float seconds)
        {
            // The frame count is seconds over the step, rounded. For example, wait 1 runs 30
            // frames and wait 0.05 runs Math.Round(1.5) = 2. The loop stops early once the app has
            // asked to quit.
            for (int i = 0; i < Math.Round(seconds / Step) && !Quit; i++) Frame();
        }

        /// <summary>Carries out one command line; false once the app has quit.</summary>
        public bool Execute(string line)
        {
            // Null separators split on any whitespace, and dropping empty entries keeps repeated
            // spaces from making empty words.
            string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank line runs no frame and only reports whether the app is still running.
            if (a.Length == 0) return !Quit;
            // A PATH is the rest of the line, as names may hold spaces; slide's value comes last.
            string rest = line.Trim().Substring(a[0].Length).Trim();
            // Any exception from a command, such as a missing argument or a number that won't
            // parse, becomes a line in Output, so one bad line never ends the run.
            try
            {
                switch (a[0])
                {
                    case "quit": Engine.quitRequested = true; break;
                    case "wait": Wait(F(a[1])); break;
                    case "click": Click(Find(rest)); break;
                    // Example: "slide Canvas/sld Volume 0.5" looks up "Canvas/sld Volume" and sets
                    // 0.5.
                    case "slide": Slide(Find(rest.Substring(0, rest.LastIndexOf(' ')).Trim()), F(a[a.Length - 1])); break;
                    // Without a path, null is passed, which only ends the current gaze.
                    case "gaze": Gaze(a.Length > 1 ? Find(rest) : null); break;
                    // A tap is a one-step drag from a point to itself, so the touch stays
                    // Stationary between down and up.
                    case "tap": Drag(F(a[1]), F(a[2]), F(a[1]), F(a[2]), 1); break;
                    case "drag": Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4]), 6); break;
                    // Key names are matched to KeyCode members without regard to case.
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); Frame(); break;
                    case "look": if (!Scenes.Head) throw new HostError("no head-tracked camera in this scene");
                        // The two numbers are pitch and yaw in degrees, set as the head's local
                        // rotation with no roll.
                        Scenes.Head.localEulerAngles = new Vector3(F(a[1]), F(a[2]), 0); Frame(); break;
                    // A given path is resolved against the current directory. Without one, null is
                    // passed, as at startup.
                    case "webcam": WebCamTexture.SetImage(a.Length > 1 ? Path.GetFullPath(rest) : null); Say("[Host] webcam: " + (a.Length > 1 ? rest : "none")); break;
                    // Only the word "on" passes true; any other word passes false.
                    case "pause": Engine.Pause(a[1] == "on"); Frame(); break;
                    case "show": Say(Show(a.Length > 1 ? Find(rest) : null)); break;
                    default: Say("[Host] unknown command: " + a[0]); break;
                }
            }
            catch (HostError e) { Say("[Host] " + e.Message); }
            catch (Exception e) { Say("[Host] bad command '" + line.Trim() + "': " + e.Message); }
            // False after a quit, whether the quit came from this command or from the app during
            // its frames.
            return !Quit;
        }

        /// <summary>
        /// Marks expected command failures. These are reported with their message alone, while
        /// other exceptions also echo the command line.
        /// </summary>
        class HostError : Exception { public HostError(string m) : base(m) { } }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
        /// </summary>
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public static GameObject Find(string path)
        {
            // When several active objects match the path, the first one is used.
            GameObject go = Engine.FindActive(path).FirstOrDefault();
            if (go == null) throw new HostError("no active object " + path);
            return go;
        }

        /// <summary>What the EventSystem does on a tap: a Button's onClick, a Toggle flipped.</summary>
        public void Click(GameObject go)
        {
            // A Toggle is tried before a Button on the same object; when neither is there and
            // interactable, the click throws.
            Toggle t = go.GetComponent<Toggle>();
            Button b = go.GetComponent<Button>();
            if (t != null && t.interactable) t.isOn = !t.isOn;
            else if (b != null && b.interactable) b.onClick.Invoke();
            else throw new HostError(go.name + " takes no click");
            // One frame after the click lets the handlers' follow-up work run before the next
            // command.
            Frame();
        }

        public void Slide(GameObject go, float value)
        {
            Slider s = go.GetComponent<Slider>();
            if (s == null) throw new HostError(go.name + " is no slider");
            // The value change is bracketed by PointerDown and PointerUp with a frame after each,
            // so sliders that Scenes.Wire gives press handlers see a full press.
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger != null) trigger.Fire(EventTriggerType.PointerDown);
            s.value = value;
            Frame();
            if (trigger != null) trigger.Fire(EventTriggerType.PointerUp);
            Frame();
        }

        /// <summary>The VR pointer leaves what it was on and enters go.</summary>
        public void Gaze(GameObject go)
        {
            // The old object gets its exit before the new one gets its enter.
            if (gazed) Point(gazed, false);
            gazed = go;
            if (go != null) Point(go, true);
            Frame();
        }

        static void Point(GameObject go, bool enter)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger != null) trigger.Fire(enter ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit);
            VRInteractiveItem item = go.GetComponent<VRInteractiveItem>();
            // A VRInteractiveItem gets Over or Out alongside the EventTrigger's enter or exit.
            if (item != null && enter) item.Over();
            else if (item != null) item.Out();
        }

        /// <summary>Mouse button 0 and one touch: down at the start, moved over steps frames, up at the end.</summary>
        public void Drag(float x0, float y0, float x1, float y1, int steps)
        {
            // Runs one frame for the press, steps frames of movement, one Ended frame, then one
            // more frame after release: a tap takes 4 frames and a drag takes 9.
            Vector3 last = new Vector3(x0, y0);
            Input.SetPointer(last, true, TouchPhase.Began);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                // Linear steps: drag 0 0 60 30 moves by (10, 5) each frame, and that step is also
                // passed as the delta.
                Vector3 p = new Vector3(x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
                Input.SetPointer(p, true, steps == 1 ? TouchPhase.Stationary : TouchPhase.Moved, p - last);
                last = p;
                Frame();
            }
            // The Ended frame is followed by another frame with the pointer up and no phase given.
            Input.SetPointer(last, false, TouchPhase.Ended);
            Frame();
            Input.SetPointer(last, false);
            Frame();
        }

        /// <summary>The UI state and every active object that shows something; with an object, that
        /// object and its descendants with their local pose too.</summary>
        public string Show(GameObject only)
        {
            var sb = new StringBuilder();
            UI_Mgr ui = UI_Mgr.instance;
            // Shows "-" when the scene has no UI_Mgr instance.
            sb.Append("state: " + (ui ? ui._uiState + " mode: " + (ui._isVR ? "VR" : "2D") : "-"));
            // An empty device name is shown as None.
            sb.Append(" | vr device: " + (UnityEngine.VR.VRSettings.loadedDeviceName == "" ? "None" : UnityEngine.VR.VRSettings.loadedDeviceName) + (UnityEngine.VR.VRSettings.enabled ? " (on)" : " (off)"));
            sb.Append(" | viewer: " + (GvrCardboardHelpers.ViewerProfile ?? "-") + "\n");
            // Without an object, every root is listed; with one, only its subtree is listed, with
            // local poses.
            foreach (GameObject root in only != null ? new List<GameObject> { only } : Engine.Roots())
                ShowTree(root, only != null, sb);
            return sb.ToString().TrimEnd();
        }

        static void ShowTree(GameObject go, bool pose, StringBuilder sb)
        {
            // An inactive object hides its whole subtree.
            if (!go.activeInHierarchy) return;
            string what = Describe(go);
            if (pose) what += string.Format(" pos{0} rot{1} scale{2}", go.transform.localPosition, go.transform.localEulerAngles, go.transform.localScale);
            // Objects with nothing to show get no line, but their children are still visited.
            if (what.Length > 0) sb.Append(PathOf(go.transform) + what + "\n");
            foreach (Transform t in go.transform) ShowTree(t.gameObject, pose, sb);
        }

        /// <summary>
        /// Builds a slash path from the root down, for example "Canvas/pnlScelta/btn2D".
        /// </summary>
        public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                Graphic gr = c as Graphic;
                // Disabled or fully transparent graphics are skipped, so hidden text and images do
                // not show; other components on the same object still do.
                if (gr != null && (gr.color.a <= 0 || !gr.enabled)) continue;
                if (c is Text && ((Text)c).text != "") parts.Add("\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
                if (c is TMPro.TMP_Text && ((TMPro.TMP_Text)c).text != "") parts.Add("\"" + ((TMPro.TMP_Text)c).text.Replace("\n", "\\n") + "\"");
                Image i = c as Image;
                // An Image with no sprite that is half transparent reads "image - alpha 0.50";
                // fill and alpha only appear below 1.
                if (i != null) parts.Add("image " + (i.sprite == null ? "-" : i.sprite.name != "" ? i.sprite.name : i.sprite.texture.width + "x" + i.sprite.texture.height) + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + (i.color.a < 1 ? " alpha " + i.color.a.ToString("0.00", CultureInfo.InvariantCulture) : ""));
                RawImage r = c as RawImage;
                if (r != null && r.texture != null) parts.Add("texture " + r.texture.width + "x" + r.texture.height);
                Renderer m = c as Renderer;
                // Renderers show the size of their shared material's main texture.
                if (m != null && m.sharedMaterial != null && m.sharedMaterial.mainTexture != null) parts.Add("texture " + m.sharedMaterial.mainTexture.width + "x" + m.sharedMaterial.mainTexture.height);
                Toggle t = c as Toggle;
                if (t != null) parts.Add(t.isOn ? "[on]" : "[off]");
                Slider s = c as Slider;
                if (s != null) parts.Add("slider " + s.value.ToString("0.00", CultureInfo.InvariantCulture));
                Button b = c as Button;
                if (b != null && !b.interactable) parts.Add("(not interactable)");
            }
            // Joins the parts after a colon, for example ": \"Drag me\"", or returns empty so that
            // ShowTree skips the object.
            return parts.Count == 0 ? "" : ": " + string.Join(" ", parts);
        }
    }
}

// Stand-in for the game's API (windows and widgets, namespace Verse): each widget prints a line of the
// host's text frame, with its rect in screen coordinates, and takes the host's click or typed text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    // The frame being drawn: the mouse, the groups' offsets and the printed lines.
    internal static class Frame
    {
        public static Vector2 mouse = new(-1f, -1f), typeAt;
        public static bool mouseDown, clickPending, mouseActive;
        public static string typed, tooltip;
        public static List<string> lines = new();
        private static Stack<Vector2> groups = new();
        private static Vector2 offset;

        public static void Push(Vector2 p)
        {
            groups.Push(offset);
            offset = new Vector2(offset.x + p.x, offset.y + p.y);
        }

        public static void Pop() => offset = groups.Pop();

        public static Rect Screen(Rect r) => new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);

        public static bool Over(Rect r) => mouseActive && Screen(r).Contains(mouse);

        // The first control whose rect holds the click takes it.
        public static bool Click(Rect r)
        {
            if (!clickPending || !Over(r))
            {
                return false;
            }
            clickPending = false;
            return true;
        }

        public static void Print(string kind, Rect r, string text)
        {
            Rect s = Screen(r);
            lines.Add($"{kind} {N(s.x)},{N(s.y)},{N(s.width)},{N(s.height)} {text}");
        }

        public static string N(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);

        public static string Draw()
        {
            lines.Clear();
            groups.Clear();
            offset = Vector2.zero;
            tooltip = null;
            Find.WindowStack.OnGUI();
            if (tooltip != null)
            {
                lines.Add("tooltip " + tooltip);
            }
            return string.Join("\n", lines) + "\n";
        }
    }

    public abstract class Window
    {
        public Rect currentWindowRect;
        public bool doCloseX, doCloseButton, closeOnClickedOutside, absorbInputAroundWindow;
        public bool closeOnEscapeKey = true;

        public virtual Vector2 InitialWindowSize => new Vector2(400f, 300f);

        public virtual void PreOpen()
        {
        }

        public virtual void PostOpen()
        {
        }

        public virtual void PreClose()
        {
        }

        public virtual void PostClose()
        {
        }

        public abstract void DoWindowContents(Rect inRect);
    }

    public class WindowStack
    {
        internal const float ScreenWidth = 1280f, ScreenHeight = 720f;
        internal List<Window> windows = new();

        // Opens the window centred on the screen.
        public void Add(Window window)
        {
            window.PreOpen();
            Vector2 size = window.InitialWindowSize;
            window.currentWindowRect = new Rect(MathF.Round((ScreenWidth - size.x) / 2f),
                MathF.Round((ScreenHeight - size.y) / 2f), size.x, size.y);
            windows.Add(window);
            window.PostOpen();
        }

        public bool TryRemove(Window window)
        {
            if (!windows.Contains(window))
            {
                return false;
            }
            window.PreClose();
            windows.Remove(window);
            window.PostClose();
            return true;
        }

        // Draws the windows in order; only the top one gets the mouse.
        internal void OnGUI()
        {
            Window top = windows.LastOrDefault();
            if (top != null && top.closeOnClickedOutside && Frame.clickPending && !top.currentWindowRect.Contains(Frame.mouse))
            {
                Frame.clickPending = false;
                TryRemove(top);
            }
            List<Window> drawn = windows.ToList();
            foreach (Window w in drawn)
            {
                Frame.mouseActive = w == drawn[^1];
                Frame.Print("window", w.currentWindowRect, w.GetType().FullName);
                Rect inRect = new Rect(0f, 0f, w.currentWindowRect.width, w.currentWindowRect.height);
                GUI.BeginGroup(w.currentWindowRect);
                w.DoWindowContents(inRect);
                if (w.doCloseX && Widgets.ImageButton(new Rect(inRect.width - 26f, 4f, 22f, 22f), TexButton.CloseX))
                {
                    TryRemove(w);
                }
                if (w.doCloseButton && Widgets.ButtonText(new Rect(inRect.width / 2f - 60f, inRect.height - 40f, 120f, 35f), "Close"))
                {
                    TryRemove(w);
                }
                GUI.EndGroup();
            }
            Frame.mouseActive = false;
        }
    }

    public enum GameFont
    {
        Tiny,
        Small
    }

    public static class Text
    {
        /// <summary>
        /// These settings are only stored, and no widget in this stub reads them; in the game they
        /// change how text is drawn and measured.
        /// </summary>
        public static GameFont Font;
        public static bool WordWrap = true;
        public static TextAnchor Anchor;
    }

    public static class Mouse
    {
        public static bool IsOver(Rect rect) => Frame.Over(rect);
    }

    public static class TooltipHandler
    {
        /// <summary>
        /// The tip counts in the same frame, and a later region under the mouse replaces an earlier
        /// one's tip; in the game a tip shows only after the mouse rests on the region for a
        /// moment.
        /// </summary>
        public static void TipRegion(Rect rect, string tip)
        {
            if (!string.IsNullOrEmpty(tip) && Frame.Over(rect))
            {
                Frame.tooltip = tip;
            }
        }
    }

    public static class BaseContent
    {
        public static readonly Texture2D GreyTex = new("Grey", 1, 1);
    }

    public class TabRecord
    {
        public string label;
        public Action clickedAction;
        public bool selected;

        public TabRecord(string label, Action clickedAction, bool selected)
        {
            this.label = label;
            this.clickedAction = clickedAction;
            this.selected = selected;
        }
    }

    public static class TabDrawer
    {
        // Tabs stand side by side on the rect's top edge, above it.
        public static void DrawTabs(Rect baseRect, List<TabRecord> tabs)
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                Rect rect = new Rect(baseRect.x + i * 160f, baseRect.y - 25f, 160f, 25f);
                Frame.Print("tab", rect, tabs[i].label + (tabs[i].selected ? " (selected)" : ""));
                if (Frame.Click(rect))
                {
                    tabs[i].clickedAction();
                }
            }
        }
    }

    public static class Widgets
    {
        public static void Label(Rect rect, string label) => Frame.Print("label", rect, label);

        public static void Checkbox(Vector2 topLeft, ref bool checkOn, float size = 24f, bool disabled = false)
        {
            Rect rect = new Rect(topLeft.x, topLeft.y, size, size);
            if (!disabled && Frame.Click(rect))
            {
                checkOn = !checkOn;
            }
            Frame.Print("checkbox", rect, (checkOn ? "on" : "off") + (disabled ? " disabled" : ""));
        }

        public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn)
        {
            if (Frame.Click(rect))
            {
                checkOn = !checkOn;
            }
            Frame.Print("checkbox", rect, (checkOn ? "on " : "off ") + label);
        }

        public static float HorizontalSlider(Rect rect, float value, float min, float max)
        {
            if (Frame.Click(rect))
            {
                value = min + (Frame.mouse.x - Frame.Screen(rect).x) / rect.width * (max - min);
            }
            Frame.Print("slider", rect, Frame.N(value));
            return value;
        }

        // Returns the host's typed text when the type point lies in the field.
        public static string TextField(Rect rect, string text)
        {
            // The typed text replaces the whole field at once; the game's field edits its text key
            // by key while it holds the keyboard focus.
            if (Frame.typed != null && Frame.mouseActive && Frame.Screen(rect).Contains(Frame.typeAt))
            {
                text = Frame.typed;
                Frame.typed = null;
            }
            Frame.Print("field", rect, "\"" + text + "\"");
            return text;
        }

        public static bool ImageButton(Rect rect, Texture2D tex)
        {
            Frame.Print("button", rect, tex.name);
            return Frame.Click(rect);
        }

        public static bool ButtonText(Rect rect, string label)
        {
            Frame.Print("button", rect, label);
            return Frame.Click(rect);
        }

        public static bool ButtonInvisible(Rect rect) => Frame.Click(rect);

        public static void DrawBox(Rect rect, int thickness = 1) => Frame.Print("box", rect, thickness.ToString());

        public static void DrawMenuSection(Rect rect) => Frame.Print("section", rect, "");

        /// <summary>
        /// Only shifts the content by the scroll position: nothing is clipped, no scrollbar is
        /// drawn and the mouse wheel never moves scrollPosition, unlike the game's scroll view.
        /// </summary>
        public static void BeginScrollView(Rect outRect, ref Vector2 scrollPosition, Rect viewRect)
        {
            Frame.Print("scroll", outRect, "content " + Frame.N(viewRect.width) + "x" + Frame.N(viewRect.height));
            Frame.Push(new Vector2(outRect.x - scrollPosition.x, outRect.y - scrollPosition.y));
        }

        public static void EndScrollView() => Frame.Pop();
    }
}

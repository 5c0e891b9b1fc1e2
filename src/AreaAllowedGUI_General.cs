/*
 * Draws a row of equal-width buttons that pick a race's default allowed area, which the
 * AnimalManager map component gives to newly arrived animals of that race. DoAllowedAreaSelectors
 * counts the areas assignable under the given mode and splits the rect into that many slots plus
 * one. The first slot holds the null, unrestricted choice, and DoAreaSelector draws each slot and
 * reads or writes the race's Race_PlayerSettings through AnimalManager.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace AnimalManager;
public static class AreaAllowedGUI_General
{
    public static void DoAllowedAreaSelectors(Rect rect, ThingDef def, AllowedAreaMode mode)
    {
        var allAreas = Find.AreaManager.AllAreas;
        // Starts at one to reserve the slot for the null selector; three assignable areas in a
        // 400-wide rect give four slots of 100 each.
        int selectorCount = 1;

        for (int i = 0; i < allAreas.Count; i++)
        {
            if (allAreas[i].AssignableAsAllowed(mode))
            {
                selectorCount++;
            }
        }

        float width = rect.width / selectorCount;
        Text.WordWrap = false;
        Text.Font = GameFont.Tiny;

        DoAreaSelector(new Rect(rect.x, rect.y, width, rect.height), def, null);

        // Slot 0 belongs to the null selector, so areas begin one slot width in.
        int selectorIndex = 1;

        for (int i = 0; i < allAreas.Count; i++)
        {
            if (allAreas[i].AssignableAsAllowed(mode))
            {
                DoAreaSelector(new Rect(rect.x + selectorIndex * width, rect.y, width, rect.height), def, allAreas[i]);
                selectorIndex++;
            }
        }

        // Restores word wrap and the Small font after all selectors are drawn with the Tiny font.
        Text.WordWrap = true;
        Text.Font = GameFont.Small;
    }

    private static void DoAreaSelector(Rect rect, ThingDef def, Area area)
    {
        rect = rect.ContractedBy(1f);
        GUI.DrawTexture(rect, (area == null) ? BaseContent.GreyTex : area.ColorTexture);
        Text.Anchor = TextAnchor.MiddleLeft;
        var text = AreaUtility.AreaAllowedLabel_Area(area);

        Rect labelRect = rect;
        labelRect.xMin += 3f;
        labelRect.yMin += 2f;
        Widgets.Label(labelRect, text);

        // A 2-pixel box marks the area stored as the race default.
        if (AnimalManager.Race_PlayerSettings(def).defaultArea == area)
        {
            Widgets.DrawBox(rect, 2);
        }

        if (Mouse.IsOver(rect))
        {
            if (area != null)
            {
                area.MarkForDraw();
            }

            // GetMouseButton stays true while the button is held, so the inequality keeps the
            // sound from repeating on one selector, while dragging across selectors sets each in
            // turn.
            if (Input.GetMouseButton(0) && AnimalManager.Race_PlayerSettings(def).defaultArea != area)
            {
                AnimalManager.Race_PlayerSettings(def).defaultArea = area;
                SoundDefOf.DesignateDragStandardChanged.PlayOneShotOnCamera();
            }
        }

        TooltipHandler.TipRegion(rect, text);
    }
}

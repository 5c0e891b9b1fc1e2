using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace AnimalManager;
public static class AreaAllowedGUI_General
{
    public static void DoAllowedAreaSelectors(Rect rect, ThingDef p, AllowedAreaMode mode)
    {
        var allAreas = Find.AreaManager.AllAreas;
        int num = 1;

        for (int i = 0; i < allAreas.Count; i++)
        {
            if (allAreas[i].AssignableAsAllowed(mode))
            {
                num++;
            }
        }

        float width = rect.width / num;
        Text.WordWrap = false;
        Text.Font = GameFont.Tiny;

        DoAreaSelector(new Rect(rect.x, rect.y, width, rect.height), p, null);

        int num2 = 1;

        for (int i = 0; i < allAreas.Count; i++)
        {
            if (allAreas[i].AssignableAsAllowed(mode))
            {
                float floatWidth = num2 * width;
                DoAreaSelector(new Rect(rect.x + floatWidth, rect.y, width, rect.height), p, allAreas[i]);
                num2++;
            }
        }

        Text.WordWrap = true;
        Text.Font = GameFont.Small;
    }

    private static void DoAreaSelector(Rect rect, ThingDef p, Area area)
    {
        rect = rect.ContractedBy(1f);
        GUI.DrawTexture(rect, (area == null) ? BaseContent.GreyTex : area.ColorTexture);
        Text.Anchor = TextAnchor.MiddleLeft;
        var text = AreaUtility.AreaAllowedLabel_Area(area);

        Rect rect2 = rect;
        rect2.xMin += 3f;
        rect2.yMin += 2f;
        Widgets.Label(rect2, text);

        if (AnimalManager.Race_PlayerSettings(p).defaultArea == area)
        {
            Widgets.DrawBox(rect, 2);
        }

        if (Mouse.IsOver(rect))
        {
            if (area != null)
            {
                area.MarkForDraw();
            }

            if (Input.GetMouseButton(0) && AnimalManager.Race_PlayerSettings(p).defaultArea != area)
            {
                AnimalManager.Race_PlayerSettings(p).defaultArea = area;
                SoundDefOf.DesignateDragStandardChanged.PlayOneShotOnCamera();
            }
        }

        TooltipHandler.TipRegion(rect, text);
    }
}

/*
 * Modal window for one race's gender settings: a gender-control checkbox and sliders for the
 * minimum female and male shares. Each frame it fetches the race's Race_PlayerSettings through
 * AnimalManager and writes widget results straight into that object, so edits apply at once with
 * no confirm step.
 */
using UnityEngine;
using Verse;

namespace AnimalManager;
public class Dialog_GenderControl : Window
{
    private ThingDef race;

    public Dialog_GenderControl(ThingDef def)
    {
        race = def;
    }

    public override void DoWindowContents(Rect inRect)
    {
        doCloseX = true;
        closeOnEscapeKey = true;
        closeOnClickedOutside = true;
        doCloseButton = true;
        absorbInputAroundWindow = true;

        // The species' gender settings: a switch and the smallest shares of females and males.
        Race_PlayerSettings settings = AnimalManager.Race_PlayerSettings(race);
        Rect rect = inRect.ContractedBy(18f);
        Widgets.Label(new Rect(rect.x, rect.y, rect.width, 30f), race.label.CapitalizeFirst());
        Widgets.CheckboxLabeled(new Rect(rect.x, rect.y + 40f, rect.width, 24f), "GenderControl".Translate(),
            ref settings.genderControl);
        Widgets.Label(new Rect(rect.x, rect.y + 74f, rect.width, 24f), "MinFemale".Translate());
        // Each slider spans 0 to 1 independently, so the two minimums together may exceed 1.
        settings.minFemale = Widgets.HorizontalSlider(new Rect(rect.x, rect.y + 98f, rect.width, 24f),
            settings.minFemale, 0f, 1f);
        Widgets.Label(new Rect(rect.x, rect.y + 132f, rect.width, 24f), "MinMale".Translate());
        settings.minMale = Widgets.HorizontalSlider(new Rect(rect.x, rect.y + 156f, rect.width, 24f),
            settings.minMale, 0f, 1f);
    }
}

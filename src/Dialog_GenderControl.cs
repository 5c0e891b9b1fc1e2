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
        this.doCloseX = true;
        this.closeOnEscapeKey = true;
        closeOnClickedOutside = true;
        doCloseButton = true;
        absorbInputAroundWindow = true;
    }
}

// Stand-in for the game's API (namespaces RimWorld and Verse.Sound): only what the mod calls.
using System;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public enum AllowedAreaMode
    {
        Animal
    }

    public class Faction
    {
        // Wild pawns have no faction.
        public static readonly Faction OfColony = new();
    }

    public class MainTabDef : Def
    {
        public Type windowClass;
    }

    public abstract class MainTabWindow : Window
    {
        public MainTabDef def;

        public virtual Vector2 RequestedTabSize => new Vector2(400f, 300f);

        public override Vector2 InitialWindowSize => RequestedTabSize;

        public override void DoWindowContents(Rect inRect)
        {
        }
    }

    // The game's own Animals tab: each colony animal with its allowed area.
    public class MainTabWindow_Animals : MainTabWindow
    {
        public override void DoWindowContents(Rect inRect)
        {
            base.DoWindowContents(inRect);
            float y = inRect.y;
            foreach (Pawn p in Find.ListerPawns.PawnsInFaction(Faction.OfColony).Where(p => p.RaceProps.Animal))
            {
                Widgets.Label(new Rect(inRect.x, y, 200f, 30f), p.def.label.CapitalizeFirst() + " " + p.thingIDNumber);
                Widgets.Label(new Rect(inRect.x + 200f, y, 200f, 30f), AreaUtility.AreaAllowedLabel_Area(p.playerSettings.AreaRestriction));
                y += 30f;
            }
        }
    }

    public static class AreaUtility
    {
        public static string AreaAllowedLabel_Area(Area area) => area?.Label ?? "Unrestricted";
    }

    public static class DesignationDefOf
    {
        public static readonly DesignationDef Tame = new() { defName = "Tame" };
        public static readonly DesignationDef Slaughter = new() { defName = "Slaughter" };
    }

    // Marks an animal of the given faction that is not yet marked with the designator's designation.
    public abstract class Designator
    {
        private DesignationDef designation;
        private Faction faction;

        protected Designator(DesignationDef designation, Faction faction)
        {
            this.designation = designation;
            this.faction = faction;
        }

        public AcceptanceReport CanDesignateThing(Pawn p) =>
            p.RaceProps.Animal && p.Faction == faction && Find.DesignationManager.DesignationOn(p, designation) == null;

        public void DesignateThing(Pawn p) => Find.DesignationManager.AddDesignation(new Designation(p, designation));

        /// <summary>
        /// Does nothing here; in the game it plays the designator's success or failure sound.
        /// </summary>
        public void Finalize(bool somethingSucceeded)
        {
        }
    }

    public class Designator_Tame : Designator
    {
        public Designator_Tame() : base(DesignationDefOf.Tame, null)
        {
        }
    }

    public class Designator_Slaughter : Designator
    {
        public Designator_Slaughter() : base(DesignationDefOf.Slaughter, Faction.OfColony)
        {
        }
    }

    public static class TexButton
    {
        public static readonly Texture2D Collapse = new("Collapse", 18, 18);
        public static readonly Texture2D Reveal = new("Reveal", 18, 18);
        public static readonly Texture2D Plus = new("Plus", 24, 24);
        public static readonly Texture2D Add = new("Add", 24, 24);
        public static readonly Texture2D CloseX = new("CloseX", 22, 22);
    }

    public static class SoundDefOf
    {
        public static readonly SoundDef DesignateDragStandardChanged = new() { defName = "DesignateDragStandardChanged" };
    }
}

namespace Verse.Sound
{
    public static class SoundStarter
    {
        // No sound here.
        public static void PlayOneShotOnCamera(this SoundDef def)
        {
        }
    }
}

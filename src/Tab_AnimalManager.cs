/*
 * Draws a scrollable table with one row per animal species, where each row edits that species'
 * settings: a default allowed area, a button that pushes that area onto every colony animal of the
 * species, an optional target count, and tame and slaughter switches. PreOpen rebuilds the species
 * lists before the window shows, and PostOpen then sizes the window from them. InitialWindowSize
 * also fills columnAllWidth and rowAllHeight, which DoWindowContents uses for the scroll view.
 * DoWindowContents draws the header, then either two collapsible sections (colony-owned and
 * not-owned species) or one flat list. Both layouts go through DrawList and DrawRow.
 */
using System;
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;
using System.Linq;

namespace AnimalManager
{
    // A page for configuring animals separately
    public class Tab_AnimalManager : Window
    {
        /// <summary>
        /// Layout sizes in pixels; every row, including the section headers, takes rowHeight.
        /// </summary>
        private static readonly float windowBorder = 10f;
        private static readonly float headerHeight = 40f;
        private static readonly float rowHeight = 30f;

        // column indices
        private static readonly int cName = 0;
        /// <summary>
        /// Indices into the cW and cX arrays, so each column's width and left edge are looked up by
        /// the same index.
        /// </summary>
        private static readonly int cAllowedArea = 1;
        private static readonly int cApplyZone = 2;
        private static readonly int cDesiredQuantity = 3;
        private static readonly int cEnableTame = 4;
        private static readonly int cEnableSlaughter = 5;

        // column widths
        private static readonly float[] cW = { 100f, 300f, 80f, 40f + 100f, 55f, 55f };

        // column x positions
        private static readonly float[] cX = InitXValues();

        /// <summary>
        /// Computes running sums of the column widths, so each column starts where the previous one
        /// ends.
        /// </summary>
        private static float[] InitXValues()
        {
            float[] x = new float[cW.Length];
            float sx = 0f;
            for (int i = 0; i < cW.Length; i++)
            {
                // With widths {100,300,80,140,55,55} this yields x = {0,100,400,480,620,675}, and
                // the total width is 730.
                x[i] = sx;
                sx += cW[i];
            }

            return x;
        }

        // total width of all columns
        private float columnAllWidth;

        // total height of all rows
        private float rowAllHeight;

        // cached animal race static states, initialized when window gets opened

        // all animal types available
        private List<ThingDef> allRaces = new List<ThingDef>();
        private bool animalOwnSep; // animals separated into owned/not owned section, light configuration mode when false

        // owned animals array
        private List<ThingDef> animalOwned = new List<ThingDef>();

        // represents expand status
        private bool animalOwnedOpen = true;

        /// <summary>
        /// Species from allRaces that no colony animal belongs to, kept in allRaces' label order.
        /// </summary>
        private List<ThingDef> animalNotOwned = new List<ThingDef>();

        /// <summary>
        /// The not-owned section starts collapsed and the owned section starts expanded.
        /// </summary>
        private bool animalNotOwnedOpen = false;
        private Vector2 scrollPosition = Vector2.zero;

        // cache refreshed when window gets opened
        public override void PreOpen()
        {
            base.PreOpen();
            BuildLists();
        }

        /// <summary>
        /// Runs after PreOpen has built the lists, so InitialWindowSize sees the current counts.
        /// </summary>
        public override void PostOpen()
        {
            base.PostOpen();
            // Resets the size here so that columnAllWidth and rowAllHeight are computed again as a
            // side effect of reading InitialWindowSize.
            currentWindowRect.size = InitialWindowSize;
        }

        public override Vector2 InitialWindowSize
        {
            get
            {
                // Sums the widths, 730 for the current array; the returned width adds 10 on each
                // side for a total of 750.
                columnAllWidth = 0f;
                foreach (float w in cW)
                {
                    columnAllWidth += w;
                }

                rowAllHeight = 0;
                if (animalOwnSep)
                {
                    // Reserves two rows for the two section headers in sectioned mode. For
                    // example, with 3 owned species expanded and the other section collapsed, the
                    // height is 60 + 90 = 150.
                    rowAllHeight += 2 * rowHeight;
                }

                // In flat mode both lists count regardless of their expand flags, because the flat
                // list shows every race.
                if (animalOwnedOpen || !animalOwnSep)
                {
                    rowAllHeight += animalOwned.Count * rowHeight;
                }

                if (animalNotOwnedOpen || !animalOwnSep)
                {
                    rowAllHeight += animalNotOwned.Count * rowHeight;
                }

                // The height is fixed at 600; rowAllHeight only sizes the scroll view's content,
                // not the window.
                return new Vector2(columnAllWidth + windowBorder * 2f, 600f);
            }
        }

        public override void DoWindowContents(Rect inRect)
        {
            // Drawing inside a group offsets everything by the border, so all later coordinates
            // start at 0,0 inside the margin.
            Rect baseRect = inRect.ContractedBy(windowBorder);
            GUI.BeginGroup(baseRect);
            Text.Font = GameFont.Small;

            // header
            Rect headerNameRect = new Rect(cX[cName], 0f, cW[cName], headerHeight);

            // animalOwnSep select button
            Widgets.Checkbox(new Vector2(cX[cName], 0f), ref animalOwnSep);

            Rect headerAllowedAreaRect = new Rect(cX[cAllowedArea], 0f, cW[cAllowedArea], headerHeight);
            Widgets.Label(headerAllowedAreaRect, "Header_AllowedArea".Translate());
            TooltipHandler.TipRegion(headerAllowedAreaRect, "Tooltip_AllowedArea".Translate());

            Rect headerApplyZoneRect = new Rect(cX[cApplyZone], 0f, cW[cApplyZone], headerHeight);
            Widgets.Label(headerApplyZoneRect, "Header_ApplyZone".Translate());
            TooltipHandler.TipRegion(headerApplyZoneRect, "Tooltip_ApplyZone".Translate());

            Rect headerDesiredQuantityRect = new Rect(cX[cDesiredQuantity], 0f, cW[cDesiredQuantity], headerHeight);
            Widgets.Label(headerDesiredQuantityRect, "Header_DesiredQuantity".Translate());
            TooltipHandler.TipRegion(headerDesiredQuantityRect, "Tooltip_DesiredQuantity".Translate());

            Text.Font = GameFont.Small;
            Rect headerEnableTameRect = new Rect(cX[cEnableTame], 0f, cW[cEnableTame], headerHeight);
            Widgets.Label(headerEnableTameRect, "Header_EnableTame".Translate());
            TooltipHandler.TipRegion(headerEnableTameRect, "Tooltip_EnableTame".Translate());

            Rect headerEnableSlaughterRect =
                new Rect(cX[cEnableSlaughter], 0f, cW[cEnableSlaughter], headerHeight);
            Widgets.Label(headerEnableSlaughterRect, "Header_EnableSlaughter".Translate());
            TooltipHandler.TipRegion(headerEnableSlaughterRect, "Tooltip_EnableSlaughter".Translate());

            // main body
            Rect viewRect = new Rect(0f, 0f, columnAllWidth, rowAllHeight);
            // The scroll area starts below the 40-pixel header and fills the rest of the group.
            // Its content rect is columnAllWidth by rowAllHeight.
            Widgets.BeginScrollView(new Rect(0f, headerHeight, baseRect.width, baseRect.height - headerHeight),
                ref scrollPosition, viewRect);

            // curY moves down one rowHeight per header and per drawn species, so the second
            // section sits directly under the first, whether the first is expanded or collapsed.
            if (animalOwnSep)
            {
                float curY = 0f; // current Y position

                // draw current animals
                const float expandButtonSize = 20f;
                // The button swaps between the collapse and reveal icons; clicking it flips the
                // flag, and the layout changes on the next frame.
                Texture2D expandTex = animalOwnedOpen ? TexButton.Collapse : TexButton.Reveal;
                if (Widgets.ImageButton(new Rect(0f, curY, expandButtonSize, expandButtonSize),
                    expandTex))
                {
                    animalOwnedOpen = !animalOwnedOpen;
                }

                Widgets.Label(
                    new Rect(expandButtonSize, curY, columnAllWidth - expandButtonSize, rowHeight),
                    "OwnedAnimals".Translate());
                curY += rowHeight;
                if (animalOwnedOpen)
                {
                    DrawList(new Rect(0f, curY, columnAllWidth, rowHeight * animalOwned.Count), animalOwned);
                    curY += rowHeight * animalOwned.Count;
                }

                // draw non-current animals
                expandTex = animalNotOwnedOpen ? TexButton.Collapse : TexButton.Reveal;
                if (Widgets.ImageButton(new Rect(0f, curY, expandButtonSize, expandButtonSize),
                    expandTex))
                {
                    animalNotOwnedOpen = !animalNotOwnedOpen;
                }

                Widgets.Label(
                    new Rect(expandButtonSize, curY, columnAllWidth - expandButtonSize, rowHeight),
                    "NotOwnedAnimals".Translate());
                curY += rowHeight;
                if (animalNotOwnedOpen)
                {
                    DrawList(new Rect(0f, curY, columnAllWidth, rowHeight * animalNotOwned.Count), animalNotOwned);
                }
            }
            else
            {
                // Flat mode draws every race from y 0 with no section headers.
                DrawList(new Rect(0f, 0f, columnAllWidth, rowHeight * allRaces.Count), allRaces);
            }

            Widgets.EndScrollView();

            GUI.EndGroup();
        }

        /// <summary>
        /// Places each species one rowHeight below the last, starting at rect.y. Only rect.x and
        /// rect.y are used; the width comes from columnAllWidth and rect.height is not read.
        /// </summary>
        private void DrawList(Rect rect, List<ThingDef> animals)
        {
            float curY = rect.y;
            foreach (ThingDef def in animals)
            {
                DrawRow(new Rect(rect.x, curY, columnAllWidth, rowHeight), def);
                curY += rowHeight;
            }
        }

        private void DrawRow(Rect rect, ThingDef def)
        {
            // The group makes row coordinates relative, so every column in the row is drawn at y
            // 0.
            GUI.BeginGroup(rect);
            Text.Font = GameFont.Small;

            // The settings object for this species; the row reads and edits its fields directly.
            Race_PlayerSettings raceSettings = AnimalManager.Race_PlayerSettings(def);

            // animal label
            Rect labelRect = new Rect(cX[cName], 0f, cW[cName], rowHeight);
            Widgets.Label(labelRect, def.label.CapitalizeFirst());
            TooltipHandler.TipRegion(labelRect, def.description);
            // A click on the name opens the species' gender settings.
            if (Widgets.ButtonInvisible(labelRect))
            {
                Find.WindowStack.Add(new Dialog_GenderControl(def));
            }

            // allowed area toolbox
            AreaAllowedGUI_General.DoAllowedAreaSelectors(new Rect(cX[cAllowedArea], 0f, cW[cAllowedArea], rowHeight),
                def, AllowedAreaMode.Animal);

            // Resets the anchor, which the allowed-area selector may have changed, before the
            // remaining widgets are drawn.
            Text.Anchor = TextAnchor.UpperLeft;

            // apply zone buttons
            Texture2D plusTex = TexButton.Plus;
            // The clickable area takes its size from the texture's pixel dimensions rather than
            // from the column width.
            Rect applyZoneRect = new Rect(cX[cApplyZone], 0f, plusTex.width, plusTex.height);
            if (Widgets.ImageButton(applyZoneRect, TexButton.Add))
            {
                // Only animals in the colony faction whose def is exactly this species get the
                // species' default area. The list is collected before the loop assigns anything.
                var animalsToChange = Find.ListerPawns.PawnsInFaction(Faction.OfColony)
                    .Where(p => p.RaceProps.Animal && p.def == def).ToList();
                foreach (Pawn animal in animalsToChange)
                {
                    animal.playerSettings.AreaRestriction = raceSettings.defaultArea;
                }
            }

            TooltipHandler.TipRegion(applyZoneRect, "Tooltip_ApplyZone".Translate());

            // desired quantity text box
            var quantityLimited = raceSettings.desiredQuantity != AnimalManager.UNRESTRICTED_QUANTITY;
            // The tame and slaughter checkboxes get the same size, so each tooltip region covers
            // exactly one checkbox.
            const int checkBoxSize = 24;
            Widgets.Checkbox(new Vector2(cX[cDesiredQuantity], 0f),
                ref quantityLimited);
            TooltipHandler.TipRegion(
                new Rect(cX[cDesiredQuantity], 0f, checkBoxSize, checkBoxSize),
                "Tooltip_DesiredQuantity".Translate());
            // The number field fills the rest of the column after the checkbox: 140 - 24 = 116
            // pixels wide, starting at x 504.
            var quantityTextRect = new Rect(cX[cDesiredQuantity] + checkBoxSize, 0f,
                cW[cDesiredQuantity] - checkBoxSize, rowHeight);
            // Runs on the frame the box is unchecked. It stores the unrestricted marker and turns
            // off taming and slaughter, because both need a target count.
            if (!quantityLimited && raceSettings.desiredQuantity != AnimalManager.UNRESTRICTED_QUANTITY)
            {
                raceSettings.desiredQuantity = AnimalManager.UNRESTRICTED_QUANTITY;
                raceSettings.enableSlaughter = false;
                raceSettings.enableTame = false;
            }

            if (quantityLimited)
            {
                // Runs on the frame the box is checked. It replaces the unrestricted marker with
                // AnimalManager.ActualQuantity(def), so the field starts from a concrete number.
                if (raceSettings.desiredQuantity == AnimalManager.UNRESTRICTED_QUANTITY)
                {
                    raceSettings.desiredQuantity = AnimalManager.ActualQuantity(def);
                }

                // The field rewrites desiredQuantity in place on every frame it is drawn.
                Widgets_AnimalManager.TextField_IntType(quantityTextRect, ref raceSettings.desiredQuantity);
            }

            // enable tame designation
            Widgets.Checkbox(new Vector2(cX[cEnableTame], 0f), ref raceSettings.enableTame, checkBoxSize,
                !quantityLimited);
            TooltipHandler.TipRegion(new Rect(cX[cEnableTame], 0f, checkBoxSize, checkBoxSize),
                "Tooltip_EnableTame".Translate());

            // enable slaughter designation
            Widgets.Checkbox(new Vector2(cX[cEnableSlaughter], 0f), ref raceSettings.enableSlaughter, checkBoxSize,
                !quantityLimited);
            TooltipHandler.TipRegion(
                new Rect(cX[cEnableSlaughter], 0f, checkBoxSize, checkBoxSize),
                "Tooltip_EnableSlaughter".Translate());

            GUI.EndGroup();
        }

        /// <summary>
        /// Both species lists are sorted by label, so the sections show in alphabetical order.
        /// </summary>
        private void BuildLists()
        {
            // all animal races
            allRaces = (from def in DefDatabase<ThingDef>.AllDefs where def.race != null && def.race.Animal select def)
                .OrderBy(def => def.label)
                .ToList();

            // owned animals
            var ownedPawns =
                Find.ListerPawns.PawnsInFaction(Faction.OfColony)
                    .Where(p => p.RaceProps.Animal)
                    .OrderBy(p => p.def.label)
                    .ToList();
            animalOwned = new List<ThingDef>();
            foreach (var animal in ownedPawns)
            {
                // Several colony animals can share a species. The Contains check adds each def
                // only once, at its first sorted position.
                if (!animalOwned.Contains(animal.def))
                {
                    animalOwned.Add(animal.def);
                }
            }

            // not owned animals
            animalNotOwned = allRaces.Where(def => !animalOwned.Contains(def)).ToList();
        }
    }
}

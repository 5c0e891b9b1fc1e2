/*
 * Main tab that hosts two pages behind header tabs: the Animals window chosen among loaded mods,
 * and Tab_AnimalManager. It sizes itself to hold the larger of the two plus borders and the header
 * row, and forwards every open and close lifecycle call to both children. Each frame it draws the
 * headers, then renders only the page held in actualTab inside a GUI group, so the child draws in
 * coordinates local to that group. The header click callbacks are the only place actualTab
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Verse;
using RimWorld;
using Verse.Sound;

namespace AnimalManager
{
    public class MainTabWindow_AnimalManager : MainTabWindow
    {
        /// <summary>
        /// Selectable pages; TAB_PAWNS, the default, shows the Animals window.
        /// </summary>
        public enum Tab : byte
        {
            TAB_PAWNS = 0,
            TAB_RACES,
        }

        #region VISUALS
        private float tabRecordHeight = 25f;
        private float windowBorder = 10f;
        private float tabBorder = 5f;

        /// <summary>
        /// The mod scan in InitOriginalTab runs each time this window is constructed.
        /// </summary>
        private Window tabAnimalPawns = InitOriginalTab();
        private Window tabAnimalRaces = new Tab_AnimalManager();
        #endregion

        private Tab actualTab = Tab.TAB_PAWNS;

        public override Vector2 RequestedTabSize
        {
            get
            {
                // Both components of this starting value are overwritten below.
                Vector2 fullSize = new Vector2(100, 100);

                // Get widest and hightest.
                Vector2 pawnsTabSize = tabAnimalPawns.InitialWindowSize;
                Vector2 racesTabSize = tabAnimalRaces.InitialWindowSize;

                fullSize.x = (pawnsTabSize.x > racesTabSize.x) ? pawnsTabSize.x : racesTabSize.x;
                fullSize.y = (pawnsTabSize.y > racesTabSize.y) ? pawnsTabSize.y : racesTabSize.y;

                // Add borders
                fullSize.x += windowBorder * 2 + tabBorder * 2;
                // Height also reserves the header row; children of 800x600 and 900x500 give 900+30
                // = 930 wide and 600+30+25 = 655 high.
                fullSize.y += windowBorder * 2 + tabBorder * 2 + tabRecordHeight;

                // Return
                return fullSize;
            }
        }

        public override void PreOpen()
        {
            base.PreOpen();
            tabAnimalRaces.PreOpen();
            tabAnimalPawns.PreOpen();
        }

        public override void PostOpen()
        {
            base.PostOpen();
            tabAnimalRaces.PostOpen();
            tabAnimalPawns.PostOpen();
        }

        // Close the Tab
        public override void PreClose()
        {
            base.PreClose();
            tabAnimalRaces.PreClose();
            tabAnimalPawns.PreClose();
        }

        // Close the Tab
        public override void PostClose()
        {
            base.PostClose();
            tabAnimalRaces.PostClose();
            tabAnimalPawns.PostClose();
        }

        public override void DoWindowContents(Rect inRect)
        {
            base.DoWindowContents(inRect);

            // Pins the window to InitialWindowSize on every draw.
            currentWindowRect.size = InitialWindowSize;

            Rect contractedRect = inRect.ContractedBy(windowBorder);
            // Shifts the top down so the header row sits above the drawn menu section.
            contractedRect.yMin += tabRecordHeight;
            Widgets.DrawMenuSection(contractedRect);

            List<TabRecord> tabRecords = new();
            // The callback only sets actualTab; the third argument marks the current page's header
            // as selected.
            TabRecord trPawns = new("Tab_AllAnimal".Translate(), () => { actualTab = Tab.TAB_PAWNS; }, actualTab == Tab.TAB_PAWNS);
            TabRecord trRaces = new("Tab_ManageAnimal".Translate(), () => { actualTab = Tab.TAB_RACES; }, actualTab == Tab.TAB_RACES);

            tabRecords.Add(trPawns);
            tabRecords.Add(trRaces);

            TabDrawer.DrawTabs(contractedRect, tabRecords);

            Rect tabsRect = contractedRect.ContractedBy(tabBorder);

            GUI.BeginGroup(tabsRect);

            // The rect starts at zero because BeginGroup makes coordinates relative to tabsRect.
            Rect seeThroughRect = new Rect(0, 0, tabsRect.width, tabsRect.height);
            switch (actualTab)
            {
                case Tab.TAB_PAWNS:
                    tabAnimalPawns.DoWindowContents(seeThroughRect);
                    break;

                case Tab.TAB_RACES:
                    tabAnimalRaces.DoWindowContents(seeThroughRect);
                    break;
            }

            GUI.EndGroup();
        }

        // Use the Animals tab of another mod if one replaces it, otherwise the vanilla one.
        private static Window InitOriginalTab()
        {
            var mods = LoadedModManager.LoadedMods;
            // Stays the vanilla Animals window unless some mod defines an Animals tab with another
            // window class.
            Type mostImpactful = typeof(MainTabWindow_Animals);

            foreach (var mod in mods)
            {
                // Every matching mod overwrites the choice, so the last one in load order wins.
                MainTabDef def = mod.DefSetOf<MainTabDef>().DefNamed("Animals", false);
                if (def != null)
                {
                    try
                    {
                        // Never use our own tab as the animals tab.
                        if (def.windowClass != typeof(MainTabWindow_AnimalManager))
                            mostImpactful = def.windowClass;
                    }
                    catch (Exception ee)
                    {
                        Log.Warning("Wrong with def.WindowClass");
                        Log.Notify_Exception(ee);
                    }
                }
            }

            // Create an instance
            MainTabWindow mainAnimal = (MainTabWindow)Activator.CreateInstance(mostImpactful);

            // Give it a blank def of its own.
            mainAnimal.def = new MainTabDef();

            return mainAnimal;
        }
    }
}

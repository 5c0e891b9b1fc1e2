/*
 * Per-race player settings that AnimalManager keeps in its raceSettings dictionary and saves with
 * the map: default area, target quantity, taming and slaughter switches, and gender limits. A
 * desiredQuantity of UNRESTRICTED_QUANTITY (-1) turns quantity management off for the race.
 */
using Verse;
using RimWorld;

namespace AnimalManager
{
    public class Race_PlayerSettings : IExposable
    {
        public Area defaultArea;
        public int desiredQuantity = AnimalManager.UNRESTRICTED_QUANTITY;
        public bool enableTame, enableSlaughter;

        public bool genderControl = true;
        public float minFemale = 0.1f;
        public float minMale = 0.1f;

        /// <summary>
        /// Not saved, so it starts empty after loading.
        /// </summary>
        [Unsaved]
        public CachedAnimalLists cachedData = new();

        public void ExposeData()
        {
            // Saved under the key maxQuantity; renaming it would make loading fall back to -1.
            Scribe_Values.LookValue(ref desiredQuantity, "maxQuantity", AnimalManager.UNRESTRICTED_QUANTITY);
            Scribe_Values.LookValue(ref enableTame, "enableTame");
            Scribe_Values.LookValue(ref enableSlaughter, "enableSlaughter");

            Scribe_Values.LookValue(ref genderControl, "genderControl", true);
            Scribe_Values.LookValue(ref minFemale, "minFemale", 0.1f);
            Scribe_Values.LookValue(ref minMale, "minMale", 0.1f);
            Scribe_References.LookReference(ref defaultArea, "defaultAllowedArea");
        }
    }
}

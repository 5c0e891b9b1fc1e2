using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;

namespace AnimalManager;
public class AnimalManager : MapComponent
{
    public static readonly int UNRESTRICTED_QUANTITY = -1;
    private static readonly int UPDATEPERIOD = 200;
    private static Designator_Tame designatorTame = new Designator_Tame();
    private static Designator_Slaughter designatorSlaughter = new Designator_Slaughter();

    [Unsaved]
    private int ticker = UPDATEPERIOD;

    [Unsaved]
    private List<Pawn> pawnsInColony_prevUpdate;

    // Key: race
    // Value: settings for this race
    private Dictionary<ThingDef, Race_PlayerSettings> raceSettings = new();

    // Singleton pattern.
    public static AnimalManager Instance
    {
        get
        {
            AnimalManager manager = Find.Map.GetComponent<AnimalManager>();
            if (manager == null)
            {
                manager = new();
                Find.Map.components.Add(manager);
            }
            return manager;
        }
    }

    public override void ExposeData()
    {
        base.ExposeData();

        Scribe_Collections.LookDictionary(ref raceSettings, "raceSettings", LookMode.DefReference, LookMode.Deep);
    }

    public static Race_PlayerSettings Race_PlayerSettings(ThingDef pawnDef)
    {
        return TryReachRaceSettings(pawnDef);
    }

    private static Race_PlayerSettings TryReachRaceSettings(ThingDef pawnDef)
    {
        AnimalManager manager = Instance;
        try
        {
            return manager.raceSettings[pawnDef];
        }
        // not created, create and return a default one.
        catch (KeyNotFoundException)
        {
            Race_PlayerSettings rps = new();
            manager.raceSettings[pawnDef] = rps;
            return rps;
        }
    }

    public override void MapComponentTick()
    {
        base.MapComponentTick();

        ticker++;
        if (ticker > UPDATEPERIOD)
        {
            ManageNewPawnsZone();
            ManageDesiredQuantity();

            ticker = 0;
        }
    }

    private void ManageNewPawnsZone()
    {
        // Get all pawns that in colony.
        List<Pawn> pawnsInColony = new(Find.ListerPawns.PawnsInFaction(Faction.OfColony));

        // If exists previous to current tick update
        if (pawnsInColony_prevUpdate != null)
            // Go through list backwards
            for (int i = pawnsInColony.Count - 1;
                    // Stop On first pawn that is not new
                    i >= 0 && !pawnsInColony_prevUpdate.Contains(pawnsInColony[i]);
                    i--)
            {
                Pawn p = pawnsInColony[i];
                if (p.RaceProps.Animal)
                    // Set his default area.
                    p.playerSettings.AreaRestriction = TryReachRaceSettings(p.def).defaultArea;
            }
        pawnsInColony_prevUpdate = pawnsInColony;
    }

    private void ManageDesiredQuantity()
    {
        Dictionary<ThingDef, List<Pawn>> pawnCollection = [];
        foreach (var it in raceSettings)
            if (it.Value.desiredQuantity != UNRESTRICTED_QUANTITY)
                pawnCollection.Add(it.Key, []);

        // Populate PawnCollection
        foreach (Pawn p in Find.ListerPawns.AllPawns)
            if (pawnCollection.ContainsKey(p.def))
                pawnCollection[p.def].Add(p);

        // Calculate current "Real" quantity of said pawn.
        // actual population includes colony pawns not marked for slaughter and pawns marked for taming.
        foreach (KeyValuePair<ThingDef, List<Pawn>> kvp in pawnCollection)
        {
            Race_PlayerSettings settings = raceSettings[kvp.Key];
            int actualQuantity = 0;

            foreach (Pawn p in kvp.Value)
            {
                if (p.Faction == Faction.OfColony)
                {
                    if (Find.DesignationManager.DesignationOn(p, DesignationDefOf.Slaughter) == null)
                        actualQuantity++;
                }
                else if (Find.DesignationManager.DesignationOn(p, DesignationDefOf.Tame) != null)
                    actualQuantity++;
            }

            if (actualQuantity != settings.desiredQuantity)
                HandleDifferent(kvp.Value, settings, actualQuantity);
        }
    }

    private void HandleDifferent(List<Pawn> allPawn, Race_PlayerSettings settings, int actualQuantity)
    {
        int difference = settings.desiredQuantity - actualQuantity;
        if (difference == 0) return;
        else if (difference > 0) // Actual < DesiredQuantity
        {
            List<Pawn> PossiblePawns = allPawn.OrderBy((p) => p.ageTracker.AgeBiologicalTicks).ToList();

            // From this + if's follow the same structure
            {
                // Is slaughtering enabled on settings
                if (settings.enableSlaughter)
                {
                    // Find pawns who are being slaughtered.
                    foreach (Pawn p in PossiblePawns)
                    {
                        if (Find.DesignationManager.DesignationOn(p, DesignationDefOf.Slaughter) != null)
                        {
                            Find.DesignationManager.RemoveAllDesignationsOn(p);
                            difference--;
                        }

                        // Updated quantity of animals reached
                        // quantity is different because of some other player manual setting.
                        if (difference == 0)
                            return;
                    }
                }
            }
            {
                if (!settings.enableTame) { return; }

                // enableTame is true: Find pawns that can be designated for taming.
                foreach (Pawn p in PossiblePawns)
                {
                    if (designatorTame.CanDesignateThing(p).Accepted)
                    {
                        designatorTame.DesignateThing(p);
                        designatorTame.Finalize(true);
                        difference--;
                    }

                    // Updated quantity of animals reached
                    // quantity is different because of some other player manual setting.
                    if (difference == 0)
                        return;
                }
            }
        }
        else if (difference < 0) // Actual > DesiredQuantity
        {
            List<Pawn> PossiblePawns = allPawn.OrderByDescending((p) => p.ageTracker.AgeBiologicalTicks).ToList();

            // From this + if's follow the same structure
            {
                // Is taming enabled on settings
                if (settings.enableTame)
                {
                    // Find pawns who are being tamed.
                    foreach (Pawn p in PossiblePawns)
                    {
                        if (Find.DesignationManager.DesignationOn(p, DesignationDefOf.Tame) != null)
                        {
                            Find.DesignationManager.RemoveAllDesignationsOn(p);
                            difference++;
                        }

                        // Updated quantity of animals reached
                        // quantity is different because of some other player manual setting.
                        if (difference == 0)
                            return;
                    }
                }
            }
            {
                if (!settings.enableSlaughter) { return; }

                // enableSlaughter is true: Designate pawns for slaughter.
                foreach (Pawn p in PossiblePawns)
                {
                    if (designatorSlaughter.CanDesignateThing(p).Accepted)
                    {
                        designatorSlaughter.DesignateThing(p);
                        designatorSlaughter.Finalize(true);
                        difference++;
                    }

                    // Updated quantity of animals reached
                    // quantity is different because of some other player manual setting.
                    if (difference == 0)
                        return;
                }
            }
        }
    }

    public static int ActualQuantity(ThingDef def)
    {
        List<Pawn> countedPawns = new();
        {
            foreach (Pawn p in Find.ListerPawns.AllPawns)
                if (p.def == def)
                    if (p.Faction == Faction.OfColony)
                    {
                        if (Find.DesignationManager.DesignationOn(p, DesignationDefOf.Slaughter) == null)
                            countedPawns.Add(p);
                    }
                    else
                    {
                        if (Find.DesignationManager.DesignationOn(p, DesignationDefOf.Tame) != null)
                        { countedPawns.Add(p); }
                    }
        }

        return countedPawns.Count;
    }
}

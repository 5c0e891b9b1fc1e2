/*
 * Groups a race's pawns into colony, taming, slaughter and other lists, each also split by sex,
 * and derives a predicted headcount; Race_PlayerSettings holds one as unsaved data.
 */
using System.Collections.Generic;
using Verse;

namespace AnimalManager
{
    public class CachedAnimalLists
    {
        public List<Pawn> colonyList = new List<Pawn>();
        public List<Pawn> tameList = new List<Pawn>();
        public List<Pawn> slaughterList = new List<Pawn>();
        public List<Pawn> otherList = new List<Pawn>();

        public List<Pawn> colonyFemales = new List<Pawn>();
        public List<Pawn> colonyMales = new List<Pawn>();
        public List<Pawn> slaughterFemales = new List<Pawn>();
        public List<Pawn> slaughterMales = new List<Pawn>();
        public List<Pawn> tameFemales = new List<Pawn>();
        public List<Pawn> tameMales = new List<Pawn>();

        public List<Pawn> otherMales = new List<Pawn>();
        public List<Pawn> otherFemales = new List<Pawn>();

        public int PredictedQuantity
        {
            get
            {
                // Colony pawns plus those to be tamed minus those to be slaughtered; 10, 2 and 3
                // give 9.
                return colonyList.Count + tameList.Count - slaughterList.Count;
            }
        }
    }
}

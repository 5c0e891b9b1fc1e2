/*
 * Provides a text field bound to an int: a parse failure sets the value to 0, and the enum lists
 * designation categories.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace AnimalManager
{
    public static class Widgets_AnimalManager
    {
        public static void TextField_IntType(Rect rect, ref int number)
        {
            string text = Widgets.TextField(rect, number.ToString());
            int.TryParse(text, out number);
        }
    }

    public enum AnimalDesignation
    {
        COLONY,
        TAME,
        SLAUGHTER,
        OTHER
    }
}

/*
 * Supplies an opaque grey colour, built as a new value on every read.
 */
using UnityEngine;

public class ChangeLessValue
{
    public static Color MoneyLessColor
    {
        get
        {
            return new Color(0.5882353f, 0.5882353f, 0.5882353f);
        }
    }
}

/*
 * Tile record whose CdCount gives seconds left: CdTime minus whole seconds elapsed since
 * RecordTime, going negative once past.
 */
using UnityEngine;

public class MapTile
{
    public int PosX;

    public int PosY;

    public int LittleItem;

    public int Compnent;

    public int CdTime;

    public int RecordTime;

    public int CdCount()
    {
        return this.CdTime - ((int)Time.realtimeSinceStartup - this.RecordTime);
    }
}

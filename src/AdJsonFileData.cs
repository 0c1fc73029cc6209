/*
 * Serializable containers grouping ad entries by integer slot: the file object holds slot records,
 * each with a slot number, lastSlotId and AdData list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdJsonFileData
{
    public List<AdSlotData> slotInts = new List<AdSlotData>();

    public AdJsonFileData(List<AdSlotData> newSlotIntsData = null)
    {
        slotInts = newSlotIntsData == null
                       ? new List<AdSlotData>()
                       : newSlotIntsData;
    }
}

[Serializable]
public class AdSlotData
{
    public int slotInt;
    public int lastSlotId;
    public List<AdData> advert = new List<AdData>();

    /// <summary>
    /// Defaults slotInt to -1 and swaps a null list for an empty one; lastSlotId is not set here,
    /// so it stays 0.
    /// </summary>
    public AdSlotData(int newSlotInt = -1, List<AdData> newAdvert = null)
    {
        slotInt = newSlotInt;
        advert = newAdvert == null ?
                     new List<AdData>() :
                     newAdvert;
    }
}

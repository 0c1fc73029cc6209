/*
 * Serializable shape holding two lists of slot records, slots and containers, each record carrying
 * an id, update time, active flag and ad and image URLs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class JsonFileData
{
    public List<JsonSlotData> slots;
    public List<JsonSlotData> containers;

    public JsonFileData() { }
}

[Serializable]
public class JsonSlotData
{
    public string slotid;
    public long updatetime;
    public bool active;
    public string adurl;
    public string imgurl;

    public JsonSlotData() { }
}

/*
 * Defines the entry for one trackable's saved clip and the Dbf table that holds and saves these
 * entries.
 */
using Assets.Scripts.Sys;
using SolroRel.ABSystem;
using Cyvezo.Common;
using UnityEngine;
using UnityEngine.UI;
using Common.DB;

public class StickerRecorderModel
{
    public string FileName;
    public string TrackableName;
    public int Samples;
    public int Channels;
}

public class StickerRecorderDB : Dbf<StickerRecorderModel>
{
    public StickerRecorderDB(string name, string path) : base(name, path)
    {
    }
}

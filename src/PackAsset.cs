/*
 * ScriptableObject asset that holds the PackData array as editable data.
 */
using UnityEngine;
using GamepalyData;

public class PackAsset : ScriptableObject
{
    public PackData[] packData;
}

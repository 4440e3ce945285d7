/*
 * ScriptableObject holding TableAssetData entries keyed by int id.
 */
using UnityEngine;
using GamepalyData;
using System.Collections.Generic;

public class TableAsset : ScriptableObject
{
    [SerializeField]
    public Dictionary<int, TableAssetData> tableData;

    /// <summary>
    /// Stores the given dictionary reference itself, so later changes to it are visible through
    /// tableData.
    /// </summary>
    public void Initilize(Dictionary<int, TableAssetData> T)
    {
        this.tableData = T;
    }

    public void Initilize(TableData[] T)
    {

    }

    private string[] ConvertOption(string[,] input)
    {
        int length1 = input.GetLength(0);
        int length2 = input.GetLength(1);

        string[] output = new string[length1 * length2];


        for (int i = 0; i < length1; ++i)
        {
            for (int j = 0; j < length2; ++j)
            {
                output[i * length2 + j] = input[i, j];
            }
        }

        return output;
    }
}

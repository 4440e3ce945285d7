/*
 * Stores free and new pack lists shifted down by one and shifts them back up for the editor, so
 * 1-based numbers are shown while 0-based ones are kept. For example, SetFreePack([1, 3]) stores
 * [0, 2], and GetFreePackForEditor returns [1, 3].
 */
using UnityEngine;
using GamepalyData;

public class PackWizard : ScriptableObject
{
    public int[] freePack;
    public int[] newPack;


    /// <summary>
    /// Builds a new array rather than keeping freePackList, so later changes to the caller's array
    /// do not reach the asset; a null argument throws.
    /// </summary>
    public void SetFreePack(int[] freePackList)
    {
        freePack = new int[freePackList.Length];
        for (int i = 0; i < freePackList.Length; i++)
        {
            freePack[i] = freePackList[i] - 1;
        }
    }

    public void SetNewPack(int[] newPackList)
    {
        newPack = new int[newPackList.Length];
        for (int i = 0; i < newPackList.Length; i++)
        {
            newPack[i] = newPackList[i] - 1;
        }
    }

    /// <summary>
    /// Returns a new array each call, so editing the result leaves freePack untouched.
    /// </summary>
    public int[] GetFreePackForEditor()
    {
        int[] tmp = new int[freePack.Length];

        for (int i = 0; i < freePack.Length; i++)
        {
            tmp[i] = freePack[i] + 1;
        }

        return tmp;
    }

    public int[] GetNewPackForEditor()
    {
        int[] tmp = new int[newPack.Length];

        for (int i = 0; i < newPack.Length; i++)
        {
            tmp[i] = newPack[i] + 1;
        }

        return tmp;
    }


}

/*
 * Groups prefab references in one serializable class so Unity can show and save them as a nested
 * block of fields on whichever component holds it.
 */
using System;
using UnityEngine;

[Serializable]
public class Prefabs {

    // -------------------------------------
    //  External Prefabs
    // -------------------------------------
    public GameObject buttonPrefab;
    public GameObject QuestionPrefab;
    public GameObject gameButtonPrefab;
    public GameObject menuButton;
    public GameObject categoryButtonPrefab;
    public GameObject tableButtonPrefab;
    public GameObject topBoardPrefab;
    public GameObject defualtBoardPrefab;
    public GameObject newPanelPrefab;
    public GameObject badgeObj;
}

/*
 * Holds a content parent and a row prefab for rank entries; RankInfo groups a name, a level and a
 * rank level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RankUI : MonoBehaviour
{
    public Transform content;
    public GameObject rankInfoPref;

    object[] rankObj = new object[0];

    void Start()
    {

    }

    public void LoadRankInfo()
    {
    }
}

public class RankInfo
{
    string userName;
    int lv;
    int ranklv;
}

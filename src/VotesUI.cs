/*
 * Builds a ranked bar chart of politicians from ExScoreManager data in one of two modes:
 * popularity, with one vote count per politician, or fight results, with one win count against
 * each opponent. VotesData holds one politician's rows and their total. VotesUI opens the chart
 * and waits behind a shield for the score log to load. It then groups the rows into VotesData
 * objects, sorts rows and politicians from largest to smallest, and spawns one pooled VotesObject
 * per politician with the scale it should draw against.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public partial class VotesData
{
    public VotesUI.VotesType Type { get; private set; }
    /// <summary>
    /// 1-based place in the final order, set by VotesUI.Display after the totals are sorted.
    /// </summary>
    public int Ranking { get; private set; }

    public int ActorID { get; private set; }
    public string Name { get; private set; }
    public Color Color_NameBg { get; private set; }
    public int RowCount { get; private set; }

    /// <summary>
    /// The row array is sized here from rowCount, so each row must later be filled through
    /// SetVotesInfo by index.
    /// </summary>
    public VotesData(VotesUI.VotesType type, int id, string name, Color color, int rowCount = 1)
    {
        Type = type;
        ActorID = id;
        Name = name;
        Color_NameBg = color;
        RowCount = rowCount;
        VotesInfo = new VotesInfoStruct[RowCount];
    }
    public void SetRanking(int ranking)
    {
        Ranking = ranking;
    }

    /// <summary>
    /// An index at or past the row count is ignored rather than thrown; a byte is never negative,
    /// so only the upper bound matters.
    /// </summary>
    public void SetVotesInfo(byte index, Color color, int value)
    {
        if (index < VotesInfo.Length && index >= 0)
            VotesInfo[index] = new VotesInfoStruct(color, value);
    }
    /// <summary>
    /// 排序其票數由大到小
    /// </summary>
    public void Sort()
    {
        Array.Sort(VotesInfo,(VotesInfoStruct a, VotesInfoStruct b) => {
            // Negating the comparison gives a descending order, e.g. values 2, 7, 4 become 7, 4,
            // 2.
            return -a.Value.CompareTo(b.Value);
        }
        );
    }

    public float VotesCount()
    {
        float count = 0;
        for (int i = 0; i < VotesInfo.Length; i++) {
            count += VotesInfo[i].Value;
        }
        return count;
    }
}

public class VotesUI : MonoBehaviour
{
    public enum VotesType { Popularity, FightResult }
    public string poolName = "VotesRanking";
    public Text txt_Title;
    public Text txt_Type;
    public Text txt_Prompt;

    public Transform panel_PoliticianContainer;
    public GameObject prefab_Politician;
    public Sprite[] sprite_Pos;

    public Sprite[] sprite_Favorite;

    public GameObject panel_Shield;
    public Image img_Circle;

    public List<VotesData> votes;

    private VotesType votesType;
    private List<Dictionary<string, string>> actorTable;
    private Dictionary<string, Dictionary<string, string>> politicalTable;

    private void Awake()
    {
        // Keeps only actor rows whose s_id_1 is not "0"; this list fixes both which politicians
        // appear and the opponent order in fight mode.
        actorTable = TableManager.ins().get_Enemy_All().Where
        (
            table => table["s_id_1"] != "0"
        ).ToList();
        politicalTable = TableManager.ins().get_Symbol_ID_All();
    }

    private void OnDisable()
    {
        // Stops a pending load wait so a closed panel does not build the chart later.
        StopAllCoroutines();
    }

    public void OpenVotesGraph(VotesType type)
    {
        votesType = type;
        switch (type)
        {
            case VotesType.Popularity:
                txt_Type.text = "民調結果";
                txt_Prompt.text = "※該候選人被玩家選用的總次數排名";
                break;
            case VotesType.FightResult:
                txt_Type.text = "戰鬥力";
                txt_Prompt.text = "※該候選人打贏其他候選人的勝場數";
                break;
        }

        gameObject.SetActive(true);
        StartCoroutine(IWaitingDataReady());
    }

    IEnumerator IWaitingDataReady()
    {
        ExScoreManager.GetIns().RequestLog();
        panel_Shield.SetActive(true);
        while (!ExScoreManager.GetIns().isLoadComplete)
        {
            img_Circle.transform.Rotate(new Vector3(0, 0, -5));
            yield return null;
        }
        OrganizeData();
        panel_Shield.SetActive(false);
    }

    /// <summary>
    /// 資料整理
    /// 1.整理出每個玩家相同類別的投票
    /// 2.根據投票數高低排列
    /// </summary>
    public void OrganizeData()
    {
        votes = new List<VotesData>();
        PoolManager.Pools[poolName].DespawnAll();

        switch (votesType)
        {
            case VotesType.Popularity:
                for (int i = 0; i < actorTable.Count; i++)
                {
                    var table = actorTable[i];
                    //所有角色在同類別都有一個投票數
                    Color32 color = PoliticianIntroductionUI.StringToColor32(politicalTable[table["symbol_id"]]["background_color"]);
                    // votes starts empty, so votes[i] below is the entry added in this same pass.
                    votes.Add(new VotesData(votesType, int.Parse(table["id"]), table["name"], color, 1));
                    //設定這個角色的投票數值對應到該物件
                    int value = ExScoreManager.GetIns().GetVoteCount(int.Parse(table["id"]));
                    votes[i].SetVotesInfo(0, color, value);
                }
                break;

            case VotesType.FightResult:

                for (int i = 0; i < actorTable.Count; i++)
                {
                    var table = actorTable[i];
                    //所有角色在同類別都有一個投票數
                    Color32 color = PoliticianIntroductionUI.StringToColor32(politicalTable[table["symbol_id"]]["background_color"]);
                    // One row per other actor: with 5 actors each politician gets 4 rows.
                    votes.Add(new VotesData(votesType, int.Parse(table["id"]), table["name"], color, actorTable.Count - 1));

                    //設定這個角色的投票數值對應到剩餘角色上
                    byte j = 0;
                    for (int k = 0; k < actorTable.Count; k++)
                    {
                        if (k != i)
                        {
                            Color32 value_color = PoliticianIntroductionUI.StringToColor32(politicalTable[actorTable[k]["symbol_id"]]["background_color"]);
                            // Wins of actor i over actor k; each row takes the opponent's symbol
                            // color, not actor i's.
                            int value = ExScoreManager.GetIns().GetBattleLog(int.Parse(table["id"]), int.Parse(actorTable[k]["id"]));
                            votes[i].SetVotesInfo(j++, value_color, value);
                        }
                    }

                    votes[i].Sort();
                }
                break;
        }

        //再根據總和比較大小
        votes.Sort((VotesData a, VotesData b) => {
            // Politicians are ordered by the sum of all their rows, highest first; in popularity
            // mode that sum is the single vote count.
            return -a.VotesCount().CompareTo(b.VotesCount());
        });

        Display();

    }

    public void Display()
    {
        //判斷整體排名
        float currentcount = 0;
        // Seeds the maximum from the first row of the first politician, so the list must hold at
        // least one politician with at least one row.
        float maxV = votes[0].VotesInfo[0].Value;
        for (int i = 0; i < votes.Count; i++)
        {
            //看看最大值為何，以讓條狀物件有個明確的大小比較
            for (int j = 0; j < votes[i].VotesInfo.Length; j++)
            {
                if (votes[i].VotesInfo[j].Value > maxV)
                {
                    maxV = votes[i].VotesInfo[j].Value;
                }

                currentcount += votes[i].VotesInfo[j].Value;
            }
        }

        switch (votesType)
        {
            case VotesType.Popularity:
                // 類別一 - 民調的summax計算方式
                // 最大值是所有條狀的總和
                maxV = currentcount;
                break;

            case VotesType.FightResult:
                // 類別二 - 戰鬥力的summax計算方式
                // 最大值是所有條狀的的投票數最大者 + 空白
                maxV += 25;
                break;
        }

        //開始產生並配置要進行投票的角色
        for (int i = 0; i < votes.Count; i++)
        {
            votes[i].SetRanking(i + 1);
            VotesObject vo = PoolManager.Pools[poolName].Spawn(prefab_Politician, panel_PoliticianContainer).GetComponent<VotesObject>();
            vo.LoadContent(votesType, votes[i], currentcount, maxV);
            // Offset by one, so each entry goes after whatever child is already first in the
            // container.
            vo.transform.SetSiblingIndex(i + 1);
            // Resets the position, which a reused pooled instance may still carry from an earlier
            // spawn.
            vo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
    }

    public void Close()
    {
        //直接覆寫一個新的List來清理
        gameObject.SetActive(false);
        // Discards the list and returns every spawned entry to the pool, so the next open starts
        // empty.
        votes = new List<VotesData>();
        PoolManager.Pools[poolName].DespawnAll();
    }
}

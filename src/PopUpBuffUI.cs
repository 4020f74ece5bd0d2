/*
 * Shows buff icons in a pop-up. Init stores whether the pop-up belongs to the local player and,
 * after 0.1 s, replaces its world position with the matching screen point. AddBuff and CheckBuffs
 * take the local flag on each call and use the "LocalBuffUI" or "TargetBuffUI" pool, while
 * RemoveAllBuff relies on the flag that Init stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class PopUpBuffUI : MonoBehaviour
{
    public GameObject img_BuffPrefab;
    private bool islocalPlayer = false;
    int buffLimit = 6; 

    void Start()
    {
    }

    public void Init(bool local)
    {
        islocalPlayer = local;
        StartCoroutine(PopUpBuff());
    }

    IEnumerator PopUpBuff()
    {
        yield return new WaitForSeconds(0.1f);
        Vector3 world = Camera.main.WorldToScreenPoint(transform.position);
        transform.position = world;
    }

    public void AddBuff(int buffId,Sprite buff,float remainTime,bool local)
    {
        if (local)
        {
            // Spawned icons are parented under this pop-up, and BuffUI.Init receives the same flag
            // that chose the pool.
            Transform bSpawn = PoolManager.Pools["LocalBuffUI"].Spawn(img_BuffPrefab.transform, transform);
            bSpawn.GetComponent<BuffUI>().Init(buff, remainTime, true);
        }
        else
        {
            Transform bSpawn = PoolManager.Pools["TargetBuffUI"].Spawn(img_BuffPrefab.transform, transform);
            bSpawn.GetComponent<BuffUI>().Init(buff, remainTime, false);
        }
    }

    public int CheckBuffs(bool local)
    {
        if (local)
        {
            return PoolManager.Pools["LocalBuffUI"].Count;
        }
        else
        {
            return PoolManager.Pools["TargetBuffUI"].Count;
        }
    }

    public void RemoveAllBuff()
    {
        if (islocalPlayer)
        {
            // DespawnAll empties the whole pool, including icons spawned under other pop-ups that
            // use the same pool.
            PoolManager.Pools["LocalBuffUI"].DespawnAll();
        }
        else
        {
            PoolManager.Pools["TargetBuffUI"].DespawnAll();
        }
    }
}

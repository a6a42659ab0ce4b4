/*
 * After a 1.268 second delay, and only in the lobby state, spawns heroCount passersby under this
 * object. Each one starts at a random initialPosition entry and wears a Monster picked at random
 * from monsters, with no Monster used twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class PasserbyController : MonoBehaviour
{
    public static PasserbyController mIns;
    public Passerby passerby;
    public Monster[] monsters = new Monster[10];
    public GameObject[] initialPosition = new GameObject[1];
    public int heroCount = 2;
    void Awake()
    {
        mIns = this;
    }
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.268f);
        if (LocalValue.mIns.gameState == GameState.LOBBY)
        {
            Initial();
        }
    }
    private void Initial()
    {
        var chosen = GetList();
        for (int i = 0; i < chosen.Length; i++)
        {
            Passerby p = GameObject.Instantiate(passerby) as Passerby;
            p.transform.parent = transform;
            p.transform.position = initialPosition[UnityEngine.Random.Range(0, initialPosition.Length)].transform.position;
            p.InitialAvartar(monsters[chosen[i]]);
        }
    }
    private int[] GetList()
    {
        var indices = new List<int>();
        var results = new int[heroCount];
        for (int i = 0; i < monsters.Length; i++)
        {
            indices.Add(i);
        }
        // Draws from a shrinking pool of indices, so every result is distinct. Remove by value
        // acts like removing at n because each index appears only once.
        for (int i = 0; i < heroCount; i++)
        {
            var n = UnityEngine.Random.Range(0, indices.Count);
            results[i] = indices[n];
            indices.Remove(indices[n]);
        }
        return results;
    }
}

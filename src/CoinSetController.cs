/*
 * Passes the given road cell to init on every coin in the set.
 */
using UnityEngine;

public class CoinSetController : MonoBehaviour
{
    public CoinController[] coins;

    public void init(RoadCell cell)
    {
        foreach (CoinController c in coins)
        {
            c.init(cell);
        }
    }
}

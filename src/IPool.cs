/*
 * Contract for a pool sized by initialise's maxItems: fetch hands out an item, release returns it
 * by index or item, and counters report free and used.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IPool {

    GameObject prefab { get; }
    List<IPoolItem> items { get; }
    int itemsMax { get; }
    int itemsFree { get; }
    int itemsUsed { get; }

    void initialise( int maxItems, GameObject prefab );
    void destroy();
    IPoolItem fetch();
    void release( int index );
    void release( IPoolItem item );
    void releaseAll();
}

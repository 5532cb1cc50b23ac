/*
 * A pooled prefab instance with an in-use flag and reset.
 */
using UnityEngine;

public interface IPoolItem {

    GameObject prefabInstance { get; }
    bool inUse { get; set; }

    void initialise( GameObject prefab );
    void destroy();
    void reset();
}

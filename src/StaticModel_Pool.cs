/*
 * Pool of prefab copies that stay inactive while free: initialise creates all items up front,
 * fetch activates the one handed out, and each release path deactivates an item before the base
 * class resets it and recounts.
 */
using UnityEngine;

public class StaticModel_Pool : Pool {

    public StaticModel_Pool() {
    }

    public override void initialise( int maxItems , GameObject prefab ) {
        
        base.initialise( maxItems, prefab );
        
        // Create items
        for ( int i = 0 ; i < _itemsMax ; i++ ) {
            
            StaticModel_PoolItem newItem = new StaticModel_PoolItem();
            newItem.initialise( prefab );
            // Looked up on every iteration; when no object carries the tag, items stay at the
            // scene root.
            GameObject go = GameObject.FindGameObjectWithTag("PoolItemParent");
            if(go != null)
            	newItem.prefabInstance.transform.parent = go.transform;
            newItem.prefabInstance.SetActive(false);
            _items.Add( newItem );
        }
        
        // not in use yet
        releaseAll();
    }

    public override IPoolItem fetch() {
        IPoolItem g = base.fetch();
        if ( g != null ) {
            // Only a successful fetch activates an instance; an exhausted pool returns null and
            // changes nothing.
            g.prefabInstance.SetActive(true);
        }
        return g;
    }

    public override void release( IPoolItem item ) {
        if ( item != null ) {
            item.prefabInstance.SetActive(false);
        }
        base.release( item );
    }

    public override void release( int index ) {
        if ( _items[index] != null ) {
            _items[index].prefabInstance.SetActive(false);
        }
        base.release( index );
    }

    /// <summary>
    /// Deactivates every item, then the base resets each one and sets the free count to the
    /// maximum.
    /// </summary>
    public override void releaseAll() {
        foreach( IPoolItem item in _items ) {
            if ( item != null ) {
                item.prefabInstance.SetActive(false);
            }
        }
        base.releaseAll();
    }
	
}

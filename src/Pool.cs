/*
 * Fixed-size object pool base: initialise sizes an empty list that subclasses fill, fetch hands
 * out the first item not in use, and the release methods reset items and recount the free total.
 * itemsFree is a cached count refreshed after each fetch or release, and itemsUsed is derived from
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Pool : IPool {

    protected GameObject _prefab;
    protected List<IPoolItem> _items;
    protected int _itemsMax;
    private int _itemsFree;
	
    protected Pool() {
    }

    public GameObject prefab {
        get{ return _prefab; }
    }

    public List<IPoolItem> items {
        get{ return _items; }
    }

    public int itemsMax {
        get{ return _itemsMax; }
    }

    public int itemsFree {
        get{ return _itemsFree; }
    }

    public int itemsUsed {
        get{ return _itemsMax - _itemsFree; }
    }

    public virtual void initialise( int maxItems, GameObject prefab ) {

        _itemsMax = maxItems;
        _itemsFree = maxItems;
        // The list starts empty with capacity only, so fetch returns null until a subclass adds
        // items.
        _items = new List<IPoolItem>( _itemsMax );		
        _prefab = prefab;

        // additional implementation in subclass
    }

    public virtual void destroy() {

        foreach( IPoolItem item in _items ) {
            item.destroy();
        }
        _items = null;
    }

    public virtual IPoolItem fetch() {
        for ( int i = 0 ; i < _items.Count ; i++ ) {
            if ( _items[i].inUse == false ) {
                _items[i].inUse = true;
                // The free count is recomputed by scanning every item after this one is marked, so
                // with 4 items and 1 already taken it drops to 2.
                _itemsFree = _items.FindAll( (IPoolItem item) =>  { return item.inUse == false; } ).Count;
                return _items[i];
            }
        }
        return null;
    }

    public virtual void release( int index ) {
        _items[index].reset();
        _itemsFree = _items.FindAll( (IPoolItem item) =>  { return item.inUse == false; } ).Count;
    }

    public virtual void release( IPoolItem item ) {

        if ( item != null ) {
            item.reset();
            _itemsFree = _items.FindAll( ( IPoolItem i ) =>  { return i.inUse == false; } ).Count;

        } else {
            Debug.LogWarning("Item to be released is null");
        }
    }

    public virtual void releaseAll() {
        foreach( IPoolItem item in _items ) {
            item.reset();
        }
        // Sets free straight to the maximum, which matches the real count only when the list holds
        // exactly itemsMax items.
        _itemsFree = _itemsMax;
    }

}

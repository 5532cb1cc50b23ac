/*
 * Concrete pool item that adds nothing to PoolItem's instantiate-and-park behaviour.
 */
using UnityEngine;

public class StaticModel_PoolItem : PoolItem {

    public StaticModel_PoolItem() {
    }

    public override void initialise( GameObject prefab ) {       
        base.initialise( prefab );
    }
	
}

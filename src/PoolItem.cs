/*
 * Wraps one instantiated copy of a prefab with an in-use flag for the pool. Clearing the flag, or
 * calling reset, marks the item free and parks the instance at y = 1000 rather than deactivating
 * it; SetRenderers and wakeMaterials walk the object and all its descendants recursively.
 */
using UnityEngine;

public abstract class PoolItem : IPoolItem {

    private GameObject _prefabInstance;
    private bool _inUse;
	
    protected PoolItem() {
    }

    public GameObject prefabInstance {
        get{ return _prefabInstance; }
    }

    public bool inUse {
        get{ return _inUse; } 
        set{ 
            _inUse = value;
            // Setting true only stores the flag; setting false also moves the instance away
            // through reset.
            if ( _inUse == false ) {
                reset();
            }
        }
    }

    public virtual void initialise( GameObject prefab ) {       
        _prefabInstance = (GameObject)GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity );

        wakeMaterials(  _prefabInstance );
    }

    public virtual void destroy() {
        GameObject.Destroy( _prefabInstance );
    }

    public virtual void reset() {
        _inUse = false;
        // move the item far away
        _prefabInstance.transform.position = new Vector3( 0, 1000, 0 );
    }

    public void SetRenderers(GameObject obj, bool state)
    {
        if (obj.renderer != null)
            obj.renderer.enabled = state;

        foreach( Transform child in obj.transform)
        {
            SetRenderers(child.gameObject, state);
        }

    }
    
    // Method to just make sure material textures are awake for loading screen display
    private void wakeMaterials( GameObject obj ){
        // object
        if (obj.renderer != null){
            Material[] materials = obj.renderer.sharedMaterials;
            foreach( Material mat in materials ){
                if ( mat.mainTexture != null ) {
                    Texture tex = mat.mainTexture;
                    // The comparison has an empty body, so the method's only effect is reading
                    // each shared material's main texture and its name.
                    if(tex.name == string.Empty){}
                }
            }
        }
        // children
        foreach( Transform child in obj.transform){
            wakeMaterials(child.gameObject);
        }
    }   
	
}

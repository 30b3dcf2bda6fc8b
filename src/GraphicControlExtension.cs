/*
 * Replaces the image on this object's tk2d sprite with one named at runtime, taken from a texture
 * loaded asynchronously from Resources or from the sprite's earlier collection, with a fallback
 * name. LoadSpriteFromResource blanks the sprite to a shared "emptySprite", remembers which
 * collection to search, and starts the LoadSprite coroutine, or defers it to OnEnable when the
 * object is inactive. Textures are wrapped in single-sprite collections parented under a
 * "DynamicAssets" object and reused by name. OnSpriteLoadComplete reports the result when a load
 * finishes, unless a retry with the default name takes over.
 */
using UnityEngine;
using System.Collections;

public class GraphicControlExtension : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler so it can be invoked with no subscribers.
    /// </summary>
    public event OnSpriteLoaded OnSpriteLoadComplete = a => { }; 

    public delegate void OnSpriteLoaded(bool bResult);
    private tk2dSpriteCollectionData _dynamicSpriteCollection;
    private IEnumerator _loadSpriteCorutineIE;
    /// <summary>
    /// Set when a load is requested while the object is inactive, because Unity cannot start a
    /// coroutine on an inactive object.
    /// </summary>
    private bool _bLoadSpritePending;
    /// <summary>
    /// The collection whose sprite names are searched when no texture exists for a requested name.
    /// </summary>
    private tk2dSpriteCollectionData _sourceCollection;
    private tk2dBaseSprite _sprite;

    // store default sprite ICO
    protected tk2dSpriteCollectionData _defaultIcoCollection;
    protected int _iDefaultIcoSpriteID;

    /// <summary>
    /// Records the sprite's starting collection and ID before any load changes them.
    /// </summary>
    public void Awake() {
        _sprite = GetComponent<tk2dBaseSprite>();
        if(_sprite != null) {
            // store default ICO
            _defaultIcoCollection = _sprite.Collection;
            _iDefaultIcoSpriteID = _sprite.spriteId;
        }
    }
    /// <summary>
    /// The flag is cleared before starting so a later enable does not restart the same enumerator.
    /// </summary>
    public void OnEnable() {
        if(_bLoadSpritePending && _loadSpriteCorutineIE != null) {
            _bLoadSpritePending = false;
            StartCoroutine(_loadSpriteCorutineIE);
        }
    }
    /// <summary>
    /// Stops an unfinished load so it cannot touch the sprite afterwards.
    /// </summary>
    public void OnDestroy() {
        if(_loadSpriteCorutineIE != null) {
            StopCoroutine(_loadSpriteCorutineIE);
        }
    }

    private void FreeDynamicSpriteCollection() {
        if(_dynamicSpriteCollection != null) {
            Destroy(_dynamicSpriteCollection);
            _dynamicSpriteCollection = null;
            Resources.UnloadUnusedAssets();
        }
    }

    public void LoadSpriteFromResource(string sNewSpriteName, string defaultSpriteName = "", string sPath = "Textures/GettableItems/") {
        if(_sprite != null) {
            // Loaded collections are named after their sprite, so requesting the name already
            // shown reports success without reloading.
            if(!string.IsNullOrEmpty(sNewSpriteName) && sNewSpriteName.Equals(_sprite.Collection.name)) {
                OnSpriteLoadComplete(true);
                return;
            }

            // While the shared blank collection is showing, the earlier source is kept, so a
            // second request made before the first finishes still searches the real collection.
            if(_sprite.Collection != Singleton.ResourceCacheManager.GetSharedCollectionData()) {
                _sourceCollection = _sprite.Collection;
            }
            _sprite.SetSprite(Singleton.ResourceCacheManager.GetSharedCollectionData(), "emptySprite");

            // Only the latest request may finish and set the sprite.
            if(_loadSpriteCorutineIE != null) {
                StopCoroutine(_loadSpriteCorutineIE);
            }
            _loadSpriteCorutineIE = LoadSprite(sNewSpriteName, defaultSpriteName, sPath);
            _bLoadSpritePending = false;
            if(gameObject != null && gameObject.activeInHierarchy) {
                StartCoroutine(_loadSpriteCorutineIE);
            } else {
                _bLoadSpritePending = true;
            }
        } else {
            DebugUtils.LogWarning("ChangeSprite - game object isn't tk2dsprite ?, Object: " + gameObject.name + " Sprite: " + sNewSpriteName);
        }
    }

    private IEnumerator LoadSprite(string sNewSpriteName, string defaultSpriteName, string sPath) {
        yield return new WaitForEndOfFrame();

        bool bResult = true;
        int iSpriteID = -1;

        // An empty name skips loading and goes straight to the default lookup.
        bool bLoadDefaultSprite = string.IsNullOrEmpty(sNewSpriteName);
        if(!bLoadDefaultSprite) {
            
            ResourceRequest resourceRequest = Resources.LoadAsync(sPath + sNewSpriteName);
            yield return resourceRequest;
            Texture2D texture = (Texture2D)resourceRequest.asset;

            if(texture != null) {
                GameObject containerSprites = GameObject.Find("DynamicAssets");
                if(containerSprites == null) {
                    containerSprites = new GameObject("DynamicAssets");
                }

                bool bSpriteFound = false;
                int iChildCount = containerSprites.transform.childCount;
                // Another object may already have built a collection for this name under the
                // container; it is reused rather than built again.
                for(int i = 0; i < iChildCount; ++i) {
                    if(containerSprites.transform.GetChild(i).name.Equals(sNewSpriteName)) {
                        _dynamicSpriteCollection = containerSprites.transform.GetChild(i).GetComponent<tk2dSpriteCollectionData>();
                        bSpriteFound = true;
                        break;
                    }
                }

                if(!bSpriteFound) {
                    _dynamicSpriteCollection = tk2dHelper.CreateTexturedSpriteCollectionData(texture, texture.width, texture.height, true);
                    _dynamicSpriteCollection.transform.parent = containerSprites.transform;
                    _dynamicSpriteCollection.name = sNewSpriteName;
                    _dynamicSpriteCollection.spriteDefinitions[0].texelSize.Set(1f, 1f);
                }

                _sprite.SetSprite(_dynamicSpriteCollection, 0);
                _dynamicSpriteCollection.spriteDefinitions[0].name = sNewSpriteName;
            } else {
                // No texture under the path, so the name is looked up in the sprite's previous
                // collection instead.
                iSpriteID = _sourceCollection != null ? _sourceCollection.GetSpriteIdByName(sNewSpriteName, -1) : -1;
                if(iSpriteID != -1) {
                    _sprite.SetSprite(_sourceCollection, iSpriteID);
                } else {
                    bLoadDefaultSprite = true;
                }
            }
        }

        bool bSkipCallback = false;

        // For example, with "sword" missing and default "basic", "basic" is looked up in the
        // source collection; if absent there, the whole load reruns for "basic" on the standard
        // path, and because both names then match, that rerun cannot recurse again. The result
        // stays false even when the default is found.
        if(bLoadDefaultSprite) {
            DebugUtils.LogWarning("ChangeSprite - can't find sprite: wrong sprite name ?, Object: " + gameObject.name + " Sprite: " + sNewSpriteName);
            bResult = false;
            iSpriteID = _sourceCollection != null ? _sourceCollection.GetSpriteIdByName(defaultSpriteName, -1) : -1;
            if(iSpriteID != -1) {
                _sprite.SetSprite(_sourceCollection, iSpriteID);
            } else if(sNewSpriteName != defaultSpriteName) {
                LoadSpriteFromResource(defaultSpriteName, defaultSpriteName, "Textures/GettableItems/");
                // The rerun reports its own result, so this run stays silent.
                bSkipCallback = true;
            } else {
                DebugUtils.LogWarning("ChangeSprite - can't find DEFAULT sprite: wrong sprite name ?, Object: " + gameObject.name + " Sprite: " + sNewSpriteName);
            }
        }

        if(!bSkipCallback) {
            OnSpriteLoadComplete(bResult);
        }
    }
}

/*
 * Drives a group of curtain elements as one transition: every show, hide and update call is passed
 * to each registered element in turn. Awake creates the element list before calling the virtual
 * Initialize, so overrides can already create elements there. CreateChildCurtainElement builds a
 * child GameObject on the GUI_MENU layer, attaches the element component and registers it in that
 * list. The foreground and background helpers make plain GUI_MENU children tagged with a render
 * priority layer. A transition counts as finished only when every registered element reports it
 * finished.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseCurtain : MonoBehaviour
{
    /// <summary>
    /// Filled only by CreateChildCurtainElement; elements attached any other way are not updated,
    /// shown or hidden by this class.
    /// </summary>
    private List<CurtainBaseElement> _elements;

    public bool IsInitialized
    {
        get;
        private set;
    }

    public enum TransitionType
    {
        SHOW,
        HIDE
    }

    public TransitionType LastTransitionType
    {
        get;
        private set;
    }

    public List<CurtainBaseElement> Elements
    {
        get
        {
            return _elements;
        }
    }

    public void Awake()
    {
        // Must exist before Initialize runs, because overrides may add elements to it.
        _elements = new List<CurtainBaseElement>();
        Initialize();
    }
    
    public virtual void Initialize()
    {
        IsInitialized = true;
        // Stays SHOW until RequestHide is called.
        LastTransitionType = TransitionType.SHOW;
    }

    public virtual void OnUpdate(float deltaTime)
    {
        for (int i = 0; i < _elements.Count; i++)
        {
            _elements[i].OnUpdate(deltaTime);
        }
    }

    public virtual void RequestShow(float time)
    {
        LastTransitionType = TransitionType.SHOW;
        for (int i = 0; i < _elements.Count; i++)
        {
            _elements[i].Show(time);
        }
    }

    /// <summary>
    /// With no elements the loop never runs, so this returns true.
    /// </summary>
    public virtual bool IsTransitionCompleted()
    {
        for (int i = 0; i < _elements.Count; i++)
        {
            if (!_elements[i].IsTransitionCompleted)
                return false;
        }
        return true;
    }

    public virtual void RequestHide(float time)
    {
        LastTransitionType = TransitionType.HIDE;
        for (int i = 0; i < _elements.Count; i++)
        {
            _elements[i].Hide(time);
        }
    }

    public GameObject CreateForegroundGameObject()
    {
        // The foreground and background helpers differ only in child name and render layer ID;
        // neither registers an element.
        return CreateChildGameObject("foregroundElements", gameObject, RenderPriorityManager.Layer.LayerID.ReallyForemost);
    }

    public GameObject CreateBackgroundGameObject()
    {
        return CreateChildGameObject("backgroundElements", gameObject, RenderPriorityManager.Layer.LayerID.Foremost);
    }

    /// <summary>
    /// With a null parent the new object is left at the scene root rather than under this curtain.
    /// </summary>
    public T CreateChildCurtainElement<T>(string name, GameObject parent = null) where T : CurtainBaseElement
    {
        GameObject childObject = CreateChildGameObject(name, parent);
        T element = childObject.AddComponent<T>();
        _elements.Add(element);
        return element;
    }

    private GameObject CreateChildGameObject(string name, GameObject parent, RenderPriorityManager.Layer.LayerID layerId)
    {
        GameObject go = CreateChildGameObject(name, parent);
        // The layer ID is handed to the priority component through its initializer field.
        ComponentRenderPriority comp = go.AddComponent<ComponentRenderPriority>();
        comp.layerIDInitializer = layerId;

        return go;
    }

    private GameObject CreateChildGameObject(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        // Set after parenting, so the child sits at the parent's origin at unit local scale.
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.layer = LayerMask.NameToLayer("GUI_MENU");
        return go;
    }
}

/*
 * Keeps pools of inactive prefab copies under one singleton object. Awake builds instancesNumber
 * disabled copies per Pool, parented here. instantiate finds a pool by prefab name, activates the
 * first idle copy, detaches it and sends it onPoolEnable, and grows the pool by another batch when
 * every copy is in use. destroy returns an object by reparenting and disabling it instead of
 * destroying it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One pooled prefab, plus the batch size used both for the first fill and for each regrowth.
/// </summary>
[System.Serializable]
public class Pool
{
    public GameObject prefab;
    public int instancesNumber = 10;
}
public class ObjectsPooler : MonoBehaviour
{
    #region Variables
    private static ObjectsPooler _instance;

    [SerializeField]
    private Pool[] _pools;
    /// <summary>
    /// _objects[i] holds the copies of _pools[i], so the two collections share indexes.
    /// </summary>
    private List<List<GameObject>> _objects;
    #endregion

    #region Methods
    public static ObjectsPooler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ObjectsPooler>();

                if (_instance == null)
                {
                    _instance = new GameObject("[OBJECTS_POOLER]").AddComponent<ObjectsPooler>();
                }
            }

            return _instance;
        }
    }

    public Pool[] pools
    {
        get
        {
            return _pools;
        }
    }

    void Awake()
    {
        // The first instance claims the singleton. Later ones destroy their whole GameObject at
        // once and skip pool setup.
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        setupPooling();
    }

    private void setupPooling()
    {
        _objects = new List<List<GameObject>>();

        for (int i = 0; i < _pools.Length; i++)
        {
            _objects.Add(new List<GameObject>());

            for (int j = 0; j < _pools[i].instancesNumber; j++)
            {
                // Each copy is parented under the pooler and deactivated, and being inactive is
                // what marks it as idle for instantiate.
                _objects[i].Add(Instantiate(_pools[i].prefab));
                _objects[i][j].transform.SetParent(transform);
                _objects[i][j].SetActive(false);
            }
        }
    }
    public GameObject instantiate(string objectName)
    {
        int index = findObjectByName(objectName);
        if (index == -1)
        {
            return null;
        }

        // A copy counts as free when activeSelf is false, so objects handed out must come back
        // through destroy or otherwise be deactivated.
        for (int i = 0; i < _objects[index].Count; i++)
        {
            if (_objects[index][i].activeSelf == false)
            {
                _objects[index][i].SetActive(true);
                // SetParent(null) moves the object to the scene root, and callers reparent it as
                // needed.
                _objects[index][i].transform.SetParent(null);
                // onPoolEnable lets the object reset itself, and no receiver is required.
                _objects[index][i].SendMessage("onPoolEnable", null, SendMessageOptions.DontRequireReceiver);

                return _objects[index][i];
            }
        }

        // With every copy active, one batch of instancesNumber more is appended and the call
        // repeats. For example, a full pool of 10 grows to 20 and hands out the 11th.
        regenerateObjects(objectName);
        return instantiate(objectName);
    }
    public void destroy(GameObject toDestroy)
    {
        toDestroy.transform.SetParent(transform);
        toDestroy.SetActive(false);
    }
    /// <summary>
    /// Compares the prefab asset's name exactly and returns the first matching pool index, or -1.
    /// </summary>
    private int findObjectByName(string objectName)
    {
        for (int i = 0; i < _pools.Length; i++)
        {
            if (_pools[i].prefab.name == objectName)
            {
                return i;
            }
        }

        return -1;
    }
    /// <summary>
    /// New copies go at the end of the list, so indexes already handed out stay valid.
    /// </summary>
    private void regenerateObjects(string objectName)
    {
        int index = findObjectByName(objectName);

        for (int j = 0; j < _pools[index].instancesNumber; j++)
        {
            _objects[index].Add(Instantiate(_pools[index].prefab));
            _objects[index][_objects[index].Count - 1].transform.SetParent(transform);
            _objects[index][_objects[index].Count - 1].SetActive(false);
        }
    }
    #endregion
}

/*
 * Pickups, either cubes or clues, that register in the static All list and identify themselves by
 * level name, object name and type. Init hides any item already listed as gathered in the save and
 * locks it, and touching a Player-tagged object consumes the item. Setup brings back items that
 * are not locked and undoes the cube count for them. LockCollectibles makes every currently taken
 * item permanent, so Setup only undoes pickups made after the last lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagiCollectibles : MagiMono
{
    public static List<MagiCollectibles> All = new List<MagiCollectibles>();


    [Serializable]
    public class CollectiblesData
    {
        public MagiCollectiblesType Type;
        public string LevelName;
        public string CubeName;

        public CollectiblesData(MagiCollectiblesType a_type, string a_levelName, string a_cubeName)
        {
            Type = a_type;
            LevelName = a_levelName;
            CubeName = a_cubeName;
        }

        public CollectiblesData(CollectiblesData a_data)
        {
            Type = a_data.Type;
            LevelName = a_data.LevelName;
            CubeName = a_data.CubeName;
        }

        public bool Equals(CollectiblesData a_data)
        {
            return Type == a_data.Type && LevelName == a_data.LevelName && CubeName == a_data.CubeName;
        }
    }

    public enum MagiCollectiblesType
    {
        Cube,
        Clue
    }

    [Header("Data")]
    public MagiCollectiblesType m_Type;
    public GameObject m_CubeExplosion;
    public bool m_HasGravity;


    //state de respawn
    private bool isCollectedLOCK;
    /// <summary>
    /// isCollectedLOCK above is the permanent flag; this one only means hidden by a pickup and can
    /// be undone by Setup.
    /// </summary>
    private bool isCollected;
    public bool Collected
    {
        get
        {
            return isCollected;
        }
    }

    private bool collected;


    private CollectiblesData m_CollectibleInfo;
    public CollectiblesData Datas
    {
        get
        {
            return m_CollectibleInfo;
        }
    }

    private Rigidbody2D m_rigidB;

    public static void LockCollectibles()
    {
        foreach(MagiCollectibles one in All)
        {
            one.Lock();
        }
    }

    protected override void Pause()
    {
    }

    protected override void UnPause()
    {
    }

    protected override void Init()
    {
        base.Init();
        isCollected = false;
        m_CollectibleInfo = new CollectiblesData(m_Type, MagiWorldManager.GetLevelNameProtection(transform.gameObject.scene.name), gameObject.name);
        All.Add(this);


        m_rigidB = GetComponent<Rigidbody2D>();
        isCollectedLOCK = false;



        // A save slot of 0 or more is treated as a loaded save; with none, nothing is restored.
        if (MagiSave.Single && MagiSave.Single.m_SaveSlotNbr >= 0)
        {
            var list = MagiSave.Single.GameData.CollectiblesData.CollectiblesGathered;
            foreach (var coll in list)
            {
                if (m_CollectibleInfo.CubeName == coll.CubeName
                    && m_CollectibleInfo.LevelName == coll.LevelName
                    && m_CollectibleInfo.Type == coll.Type
                    && gameObject.activeInHierarchy)
                {
                    isCollected = true;
                    gameObject.SetActive(false);
                    if (m_Type == MagiCollectiblesType.Cube)
                    {
                        MagiPainter2.Single.AddCubeForStart();
                    }
                    isCollectedLOCK = true;
                }
            }
        }
    }

    protected override void Setup()
    {
        base.Setup();
        // Example: picking up a cube sets isCollected and calls CollectCube. The next Setup
        // reactivates the cube and calls UnCollectCube, unless LockCollectibles ran in between, in
        // which case the cube stays hidden.
        if (!isCollectedLOCK)
        {
            gameObject.SetActive(true);
            if (isCollected)
            {
                isCollected = false;
                UnConsume();
            }
        }

        if (m_HasGravity)
        {
            // Gravity is reapplied on every Setup, set to 1 or 0 by m_HasGravity.
            m_rigidB.gravityScale = 1;
        } 
        else if (m_rigidB != null)
        {
            m_rigidB.gravityScale = 0;
        }

    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // The isCollected check stops a second pickup and a second explosion.
        if (coll.gameObject.tag == "Player" && !isCollected)
        {
            Instantiate(m_CubeExplosion, gameObject.transform.position, transform.rotation);
            Consume();
        }
    }

    private void Lock()
    {
        if(isCollected)
            isCollectedLOCK = true;
    }

    private void Consume()
    {
        isCollected = true;
        gameObject.SetActive(false);
        
        if (m_Type == MagiCollectiblesType.Cube)
        {
            MagiPainter2.Single.CollectCube();
        }
    }

    private void UnConsume()
    {
        if (m_Type == MagiCollectiblesType.Cube)
        {
            MagiPainter2.Single.UnCollectCube();
        }
    }

    protected override void OnDestroy()
    {
        // Keeps LockCollectibles from reaching destroyed items.
        All.Remove(this);
        base.OnDestroy();
    }
}

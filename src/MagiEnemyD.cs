/*
 * Moves a hiding enemy through four states: Hidden, Showing, Shown and Hiding. Update counts down
 * m_ShowHideDuration for the two transition states. Without a controller, the enemy starts showing
 * by itself when the hero comes within m_ShowRadius; with one, MagiEnemyDController decides when
 * to call StartShowing. In both cases it starts hiding once the hero leaves m_HideRadius, and it
 * keeps its body turned toward the hero while shown. Visibility is the active state of the body's
 * GameObject, and Setup always returns the enemy to Hidden.
 */
using UnityEngine;

public class MagiEnemyD : MagiEnemy
{
    public MagiWeapon m_Weapon;
    public SpriteRenderer m_BodyRender;
    public float m_ShowRadius = 16;
    public float m_HideRadius = 18;
    public float m_ShowHideDuration = 1;

    float m_ShowHideDurationLeft;
    DState m_DState;

    MagiEnemyDController m_controller;

    public void SetController(MagiEnemyDController a_controller)
    {
        m_controller = a_controller;
    }

    public DState GetDState()
    {
        return m_DState;
    }

    Animator m_Anim;

    protected override void Init()
    {
        m_Anim = GetComponent<Animator>();
        base.Init();
    }

    protected override void Setup()
    {
        base.Setup();
        Hide();
    }

    void Update()
    {
        if (m_controller == null)
        {
            // Tints its own SpriteRenderer red on every frame that no controller is set.
            GetComponent<SpriteRenderer>().color = Color.red;
        }
        switch (m_DState)
        {
        case DState.Showing:
        case DState.Hiding:
            m_ShowHideDurationLeft -= Time.deltaTime;
            // Example: with a 1 s duration, Showing becomes Shown on the first frame after
            // StartShowing where the countdown reaches zero or below.
            if (m_ShowHideDurationLeft <= 0)
            {
                if (m_DState == DState.Showing)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
            break;
        case DState.Hidden:
            if (m_controller == null)
            {
                MagiHero hero = MagiHero.Single;
                if (hero != null && IsInShowRadius(hero.transform.position))
                {
                    FlipBodyToward(hero.transform.position);
                    StartShowing();
                }
            }
            break;
        case DState.Shown:
            MagiHero hero_ = MagiHero.Single;
            if (hero_ != null)
            {
                // The hide radius (18) is larger than the show radius (16). A hero standing at
                // distance 17 therefore neither shows a hidden enemy nor hides a shown one.
                if (!IsInHideRadius(hero_.transform.position))
                {
                    StartHiding();
                }
                else
                {
                    FlipBodyToward(hero_.transform.position);
                }
            }
            break;
        }
    }

    public bool IsInShowRadius(Vector3 a_worldPos)
    {
        // Compares squared distances to avoid a square root. The check is strict, so a hero
        // exactly on the radius counts as outside.
        return (a_worldPos - transform.position).sqrMagnitude < m_ShowRadius * m_ShowRadius;
    }

    public bool IsInHideRadius(Vector3 a_worldPos)
    {
        return (a_worldPos - transform.position).sqrMagnitude < m_HideRadius * m_HideRadius;
    }

    void SetVisible(bool a_visible)
    {
        m_BodyRender.gameObject.SetActive(a_visible);
    }

    public bool GetVisible()
    {
        return m_BodyRender.gameObject.activeSelf;
    }

    public void StartHiding()
    {
        m_Anim.SetTrigger("TypeD_Hide_Trigger");
        m_DState = DState.Hiding;
        m_ShowHideDurationLeft = m_ShowHideDuration;
    }

    public void StartShowing()
    {
        m_Anim.SetTrigger("TypeD_Show_Trigger");
        m_DState = DState.Showing;
        m_ShowHideDurationLeft = m_ShowHideDuration;
        // The body becomes visible at the start of Showing, and Hiding keeps it visible until Hide
        // runs at the end.
        SetVisible(true);
    }

    void Hide()
    {
        m_DState = DState.Hidden;
        m_BodyRender.color = Color.white;
        SetVisible(false);
    }

    void Show()
    {
        m_DState = DState.Shown;
        m_BodyRender.color = Color.white;
        SetVisible(true);
    }

    public void FlipBodyToward(Vector3 a_worldPos)
    {
        GameObject go = m_BodyRender.gameObject;
        // Flips only when MagiUtils.IsToward returns true for the body; velocity is left alone.
        if (MagiUtils.IsToward(go, a_worldPos))
        {
            MagiUtils.FlipHorizontal(go, false);
        }
    }

    public void FlipBody()
    {
        MagiUtils.FlipHorizontal(m_BodyRender.gameObject, false);
    }

    public enum DState { Hidden, Showing, Shown, Hiding };

    static Color m_ShowHideColor = new Color(0.8f, 1, 1, 0.5f);
}

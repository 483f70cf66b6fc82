/*
 * Tracks how a 2D role stands on terrain: Init caches the Rigidbody2D, BoxCollider2D and
 * Transform, which the trigger callbacks need and which must be set before any trigger fires.
 * Trigger enter and stay run checkOnGround, which either marks the role as grounded, keeping the
 * touching collider in m_listLastColliderGround, or as on a ladder. Trigger exit removes colliders
 * and returns to E_NORMAL only once no ground collider is left. The virtual Create, Hit and
 * resetPlayerBoxCollider do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;
public class RoleColliderController : RoleBase
{
    //人物碰撞体
    protected Rigidbody2D m_rigiSelf;
    //人物盒碰撞体
    protected BoxCollider2D m_boxSelf;
    //人物 Transform
    protected Transform m_trans;
    //碰撞最后的物体
    protected List<Collider2D> m_listLastColliderGround = new List<Collider2D>();
    //碰撞最后的楼梯
    protected Collider2D m_colliderLastStairs = null;

    //人物状态
    public enum ePosState
    {
        E_NORMAL,
        E_ON_THE_GROUND,
        E_ON_THE_STAIR,
        E_ON_THE_S_LADDER,
        E_ON_THE_ROPE,
        E_IN_THE_WATER,
    }

    //跳跃次数
    protected int m_nJumpTimes = 0;
    //人物状态
    protected ePosState m_ePosState = ePosState.E_NORMAL;

    //初始化
    protected void Init()
    {
        m_rigiSelf = GetComponent<Rigidbody2D>();
        m_boxSelf = GetComponent<BoxCollider2D>();
        m_trans = transform;
    }
    //碰撞列表是否包含
    bool containsColliderInList(List<Collider2D> list, Collider2D collider)
    {
        for (int nIndex = 0; nIndex < list.Count; ++nIndex)
        {
            if (list[nIndex] == collider)
                return true;
        }

        return false;
    }

    //设置子物体激活状态
    protected void setChildActive(Transform trans, bool bActive)
    {
        Transform transChild = null;
        // Children whose names contain the listed markers are never hidden or shown, so swim,
        // skill and skeleton objects keep their state.
        for (int i = 0; i < trans.childCount; i++)
        {
            transChild = trans.GetChild(i);
            if (transChild.name.Contains("Swim") || transChild.name.Contains("E_Skill_") || transChild.name.Contains("Bone028") || transChild.name.Contains("Bip001"))
                continue;

            transChild.gameObject.SetActive(bActive);
        }
    }


    //触发保持
    protected void OnTriggerStay2D(Collider2D other)
    {
        // Catches terrain the role entered while still rising, once its vertical speed reaches
        // exactly zero.
        if (m_rigiSelf.velocity.y == 0 && m_ePosState != ePosState.E_ON_THE_GROUND && m_ePosState != ePosState.E_ON_THE_S_LADDER)
            checkOnGround(other);
    }

    //检测在地面上
    void checkOnGround(Collider2D other)
    {
        TerrBase terr = other.gameObject.GetComponent<TerrBase>();

        if (terr != null)
        {
            switch (terr.TerrType)
            {
                case TerrBase.eTerrType.E_TERR_GROUND:
                case TerrBase.eTerrType.E_TERR_STEP:
                case TerrBase.eTerrType.E_TERR_BROKEN_STEP:
                case TerrBase.eTerrType.E_TERR_PENDULUM:
                case TerrBase.eTerrType.E_TERR_ROTATION:
                case TerrBase.eTerrType.E_TERR_MOVE:
                case TerrBase.eTerrType.E_TERR_SHIP:

                    if (terr.TerrType == TerrBase.eTerrType.E_TERR_ROTATION)
                    {
                        AnimatorStateInfo state = other.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);

                        // A rotating platform mid-turn, with normalizedTime strictly between 0 and
                        // 1, cannot be landed on.
                        if ((state.IsName("rightAction") || state.IsName("leftAction")) && state.normalizedTime < 1 && state.normalizedTime > 0)
                            break;
                    }
                    // Landing needs a falling or still role; while on stairs only plain ground can
                    // take over.
                    if (m_rigiSelf !=null && m_rigiSelf.velocity.y <= 0 && (m_ePosState != ePosState.E_ON_THE_STAIR || terr.TerrType == TerrBase.eTerrType.E_TERR_GROUND))
                    {
                        BoxCollider2D boxTerr = other.GetComponent<BoxCollider2D>();

                        float fOtherY = (boxTerr.offset.y * boxTerr.transform.localScale.y) + other.transform.position.y;
                        float fSelfY = (m_boxSelf.offset.y * m_boxSelf.transform.localScale.y) + m_boxSelf.transform.position.y;
                        float fHalfY = m_boxSelf.size.y * m_boxSelf.transform.localScale.y / 2f;
                        float fHalfX = m_boxSelf.size.x * m_boxSelf.transform.localScale.x / 2f;
                        // Below a fall speed of 13 the feet must be above the terrain centre and
                        // the role centre above the terrain top; faster falls only need the centre
                        // plus a quarter height above the terrain centre, so deep overshoots still
                        // land.
                        if (fSelfY - fHalfY > fOtherY && m_rigiSelf.velocity.y > -13 && fSelfY > fOtherY + boxTerr.size.y * other.transform.localScale.y / 2f || fSelfY + (fHalfY/2f) > fOtherY && m_rigiSelf.velocity.y <=-13)
                        {
                            setOnGround(other);
                            resetPlayerBoxCollider();

                            if (other.isTrigger)
                            {
                                m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x, 0);

                                // Terrain at y 0 with height 1 and a role 2 tall with zero offset
                                // gives 0 + 1.5 - 0.001 = 1.499.
                                float fSetY = fOtherY + (m_boxSelf.size.y * m_trans.localScale.y + boxTerr.size.y * other.transform.localScale.y) / 2 - m_boxSelf.offset.y * m_trans.localScale.y - 0.001f;

                                if (m_trans.gameObject == PlayerDataMgr.GetInstance().m_ObjPlayer)
                                {
                                    // The player is also nudged 0.01 toward the terrain's centre.
                                    if(m_trans.position.x > other.transform.position.x)
                                        m_trans.position = new Vector3(m_trans.position.x - 0.01f, fSetY, m_trans.position.z);
                                    else
                                        m_trans.position = new Vector3(m_trans.position.x + 0.01f, fSetY, m_trans.position.z);
                                }
                                else
                                    m_trans.position = new Vector3 (m_trans.position.x,fSetY,m_trans.position.z);
                            }

                            
                        }
                    }
                    break;
                case TerrBase.eTerrType.E_TERR_STAIR:
                case TerrBase.eTerrType.E_TERR_TRAP:
                // These terrain types never ground the role in this check.
                case TerrBase.eTerrType.E_TERR_S_STEP:
                    break;
                case TerrBase.eTerrType.E_TERR_S_LADDER:
                    setOnLadder(other);
                    resetPlayerBoxCollider();
                    break;
                default:
                    break;
            }
        }
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        checkOnGround(other);
    }

    //设置在箱子上
    void setOnGround(Collider2D other)
    {
        // Each collider is kept once, so one exit is enough to remove it.
        if (!containsColliderInList(m_listLastColliderGround, other))
            m_listLastColliderGround.Add(other);

        if(m_ePosState != ePosState.E_ON_THE_GROUND)
            m_ePosState = ePosState.E_ON_THE_GROUND;

        m_nJumpTimes = 0;
    }
    //设置在楼梯上
    void setOnLadder(Collider2D other)
    {
        // The role enters the ladder only while falling and not grounded, or stays on it if
        // already there.
        if(m_ePosState != ePosState.E_ON_THE_GROUND && m_rigiSelf.velocity.y < 0 || m_ePosState == ePosState.E_ON_THE_S_LADDER)
        {
            m_ePosState = ePosState.E_ON_THE_S_LADDER;
            m_nJumpTimes = 0;
        }
    }
    //触发离开
    protected void OnTriggerExit2D(Collider2D other)
    {
        // Walking backwards with a Remove on each match clears every duplicate without skipping
        // entries.
        for (int i = m_listLastColliderGround.Count - 1; i >= 0; --i)
        {
            if (m_listLastColliderGround[i] == other)
            {
                m_listLastColliderGround.Remove(other);
            }
        }

        if (m_listLastColliderGround.Count == 0)
        {
            if (m_ePosState == ePosState.E_ON_THE_GROUND)
                m_ePosState = ePosState.E_NORMAL;
        }

        if (m_colliderLastStairs == other)
        {
            if (m_ePosState == ePosState.E_ON_THE_STAIR)
                m_ePosState = ePosState.E_NORMAL;

            m_colliderLastStairs = null;
        }
    }

    //激活
    public virtual void Create(Vector3 v3Pos,Vector2 v2Direction)
    {

    }

    //受击
    public virtual bool Hit(int nHp = 0)
    {
        // The base role takes no damage and reports no kill.
        return false;
    }

    //重置玩家盒碰撞体
    protected virtual void resetPlayerBoxCollider()
    {
        
    }
     
}

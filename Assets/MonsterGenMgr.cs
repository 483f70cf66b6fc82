/*
 * Spawns monsters for the current stage on repeating random timers. OnEnable restarts
 * startRefresh, which reads the stage's '|'-separated monster ids and starts one refreshMonster
 * loop per id. Each loop waits a random time, then calls the private GenerateMonster, which picks
 * a point just off the left or right edge of the view. The public GenerateMonster enforces the
 * population cap and clones a cached, inactive template that carries the right controller. It then
 * configures the clone, parents it under the birth point and calls Create. OnDisable stops every
 * loop at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class MonsterGenMgr : MonoBehaviour {

	/// <summary>
	/// Parent of every spawned monster; its child count is what the population cap is compared
	/// against.
	/// </summary>
	public GameObject m_GameObjBirthPoint;
	/// <summary>
	/// Cap on living children of the birth point; because the test is `&gt;`, with 30 the 31st
	/// child is still allowed and only the 32nd spawn is refused.
	/// </summary>
	private int m_nMaxExistMonsterNum = 30;
	private static MonsterGenMgr instance = null;

	/// <summary>
	/// GetInstance returns whatever Awake last stored, or the scene's object before its Awake has
	/// run; Awake replaces any older instance with this one.
	/// </summary>
	public static MonsterGenMgr GetInstance()
	{
		if (instance == null) 
		{
			instance = FindObjectOfType<MonsterGenMgr>();
		}
		return instance;
	}
	void Awake()
	{
		// Destroy on a component removes only the older MonsterGenMgr component, not its
		// GameObject.
		if(instance != null && instance!= this)
			Destroy(instance);
		instance = this;
	}
	void Start () 
	{
	}
	void OnEnable () 
	{
		// Stopping first keeps a re-enable from running two startRefresh coroutines side by side.
		StopCoroutine("startRefresh");
		StartCoroutine("startRefresh");

	}
	IEnumerator startRefresh()
	{
		yield return new WaitForSeconds(2.0f);
		string strMonsterId = StageMonsterDataMgr.GetInstance().GetRefreshMonsterId(PlayerDataMgr.GetInstance().CurStageId);
		// A null list means the stage has no timed spawns, so no loops start.
		if (null != strMonsterId)
		{
			// For example "101|102" gives two ids, each with its own independent spawn loop; a
			// non-numeric entry makes int.Parse throw and aborts the remaining ids.
			string[] datas = strMonsterId.Split(new char[] {'|'});
			for (int i=0; i<datas.Length;++i)
			{
				int nMonsterId = int.Parse(datas[i]);
				MonsterDataMgr.MonsterData monsterData = MonsterDataMgr.GetInstance().GetMonsterData(nMonsterId);
				// strRefreshTime must hold at least "min|max" in seconds; InvariantCulture makes
				// "3.5|6" parse with '.' decimals in any locale, giving waits between 3.5 and 6
				// seconds.
				string[] RefreshTimeDatas = monsterData.strRefreshTime.Split(new char[] {'|'});
				StartCoroutine(refreshMonster(float.Parse(RefreshTimeDatas[0], CultureInfo.InvariantCulture),float.Parse(RefreshTimeDatas[1], CultureInfo.InvariantCulture),nMonsterId));
			}
		}
	}
	void OnDisable () 
	{
		// This ends startRefresh and every refreshMonster chain, since they all run on this
		// component.
		StopAllCoroutines();
	}
	
	IEnumerator refreshMonster(float fTimeMin,float fTimeMax,int nMonsterId)
	{
		yield return new WaitForSeconds(Random.Range(fTimeMin,fTimeMax));
		GenerateMonster(nMonsterId);
		// Rather than looping, each pass starts a fresh coroutine and lets the current one finish,
		// so the chain only ends through StopAllCoroutines.
		StartCoroutine(refreshMonster(fTimeMin,fTimeMax,nMonsterId));
	}
	

	/// <summary>
	/// Runs only when a template is first built, so the added controller is copied into every later
	/// clone of that prefab path; types without a case get no controller.
	/// </summary>
	void addMonsterComponet(GameObject obj,int nMonsterType)
	{
		switch((MonsterDataMgr.eMonsterType)nMonsterType)
		{
		case MonsterDataMgr.eMonsterType.E_PIG_1:
		case MonsterDataMgr.eMonsterType.E_PIG_2:
			obj.AddComponent<PigController>();
			break;
		case MonsterDataMgr.eMonsterType.E_BIRD_1:
		case MonsterDataMgr.eMonsterType.E_BIRD_2:
			obj.AddComponent<BirdController>();
			break;

		case MonsterDataMgr.eMonsterType.E_BIRD_3:
			obj.AddComponent<BirdBombController>();
			break;
				
		case MonsterDataMgr.eMonsterType.E_BOSS_RHINO:
			obj.AddComponent<BossRhino>();
			break;
			
		case MonsterDataMgr.eMonsterType.E_FISH_1:
		case MonsterDataMgr.eMonsterType.E_FISH_2:
		case MonsterDataMgr.eMonsterType.E_FISH_3:
			obj.AddComponent<FishController>();
			break;
			
		case MonsterDataMgr.eMonsterType.E_FISH_4:
			obj.AddComponent<JumpFishController>();
			break;
			
		case MonsterDataMgr.eMonsterType.E_SNAKE_1:
			obj.AddComponent<SnakeController>();
			break;
			
		case MonsterDataMgr.eMonsterType.E_SNAKE_RANGED_1:
			obj.AddComponent<SnakeRangedController>();
			break;
			
		case MonsterDataMgr.eMonsterType.E_DEMON_THIN1:
			obj.AddComponent<DemonThinController>();
			break;
		case MonsterDataMgr.eMonsterType.E_DEMON_FAT1:
		case MonsterDataMgr.eMonsterType.E_DEMON_FAT_GUN:
			obj.AddComponent<DemonFatController>();
			break;
		case MonsterDataMgr.eMonsterType.E_BOSS_LEOPARD:
			obj.AddComponent<BossLeopard>();
			break;
		case MonsterDataMgr.eMonsterType.E_TANK:
			obj.AddComponent<TankController>();
			break;
		case MonsterDataMgr.eMonsterType.E_SPIDER:
			obj.AddComponent<SpiderController>();
			break;			
		case MonsterDataMgr.eMonsterType.E_BIRDMEN_1:
		case MonsterDataMgr.eMonsterType.E_BIRDMEN_2:
			obj.AddComponent<BirdMenController>();
			break;
				
		default:
			break;
		}
		
	}
	
	/// <summary>
	/// Runs on every clone; variants that share a controller class differ only here, such as
	/// E_PIG_2, E_BIRD_2 and E_DEMON_FAT_GUN getting extra flags.
	/// </summary>
	void setControllerData(GameObject obj,int nMonsterType,int nMonsterId)
	{
		switch((MonsterDataMgr.eMonsterType)nMonsterType)
		{
		case MonsterDataMgr.eMonsterType.E_PIG_1:
			PigController pigctrl = obj.GetComponent<PigController>();
			pigctrl.SetMonsterId(nMonsterId);

			break;
		case MonsterDataMgr.eMonsterType.E_PIG_2:
			PigController pigctrl2 = obj.GetComponent<PigController>();
			pigctrl2.SetMonsterId(nMonsterId);
			pigctrl2.SetPigStupid(true);
			break;
		case MonsterDataMgr.eMonsterType.E_BIRD_1:
			BirdController birdctrl = obj.GetComponent<BirdController>();
			birdctrl.SetMonsterId(nMonsterId);
			break;
		case MonsterDataMgr.eMonsterType.E_BIRD_2:
			BirdController birdctrl2 = obj.GetComponent<BirdController>();
			birdctrl2.SetMonsterId(nMonsterId);
			birdctrl2.SetAIType(true);
			break;
			
		case MonsterDataMgr.eMonsterType.E_BIRD_3:
			BirdBombController birdBombctrl = obj.GetComponent<BirdBombController>();
			birdBombctrl.SetMonsterId(nMonsterId);
			break;
		
		case MonsterDataMgr.eMonsterType.E_BOSS_RHINO:
			BossRhino bossRhinoCtrl = obj.GetComponent<BossRhino>();
			bossRhinoCtrl.SetMonsterId(nMonsterId);
			break;
		
		case MonsterDataMgr.eMonsterType.E_FISH_1:
		case MonsterDataMgr.eMonsterType.E_FISH_2:
		case MonsterDataMgr.eMonsterType.E_FISH_3:
			FishController fishctrl = obj.GetComponent<FishController>();
			fishctrl.SetMonsterId(nMonsterId);
			// Assumes the three fish types sit at consecutive enum values from E_FISH_1, mapping
			// onto eFishType values 0 to 2.
			fishctrl.SetAIType((FishController.eFishType)(nMonsterType - (int)MonsterDataMgr.eMonsterType.E_FISH_1));
			break;
			
		case MonsterDataMgr.eMonsterType.E_BIRDMEN_1:
			BirdMenController birdmemCtrl = obj.GetComponent<BirdMenController>();
			birdmemCtrl.SetMonsterId(nMonsterId);
			birdmemCtrl.SetAIType(BirdMenController.eActionType.E_BIRDMEN_SKILL_RANGED);
			break;
			
		case MonsterDataMgr.eMonsterType.E_BIRDMEN_2:
			BirdMenController birdmemCtrl2 = obj.GetComponent<BirdMenController>();
			birdmemCtrl2.SetMonsterId(nMonsterId);
			birdmemCtrl2.SetAIType(BirdMenController.eActionType.E_BIRDMEN_SKILL_1);
			break;
		
		case MonsterDataMgr.eMonsterType.E_FISH_4:
			JumpFishController jumpfishctrl = obj.GetComponent<JumpFishController>();
			jumpfishctrl.SetMonsterId(nMonsterId);
			break;
		
		case MonsterDataMgr.eMonsterType.E_DEMON_THIN1:
			DemonThinController demonThinctrl = obj.GetComponent<DemonThinController>();
			demonThinctrl.SetMonsterId(nMonsterId);
			demonThinctrl.SetAIType(DemonThinController.eDemonType.E_PURSUIT);
			break;
		case MonsterDataMgr.eMonsterType.E_DEMON_FAT1:
			DemonFatController demonFatctrl = obj.GetComponent<DemonFatController>();
			demonFatctrl.SetMonsterId(nMonsterId);
			demonFatctrl.SetAIType(DemonFatController.eDemonType.E_PURSUIT);
			break;
		case MonsterDataMgr.eMonsterType.E_DEMON_FAT_GUN:
			DemonFatController demonFatctrl2 = obj.GetComponent<DemonFatController>();
			demonFatctrl2.SetMonsterId(nMonsterId);
			demonFatctrl2.SetAIType(DemonFatController.eDemonType.E_PURSUIT);
			demonFatctrl2.m_bOnlySkill = true;
			break;
		case MonsterDataMgr.eMonsterType.E_SNAKE_1:
			SnakeController snakeCtrl = obj.GetComponent<SnakeController>();
			snakeCtrl.SetMonsterId(nMonsterId);
			snakeCtrl.SetAIType(SnakeController.eSnakeType.E_PURSUIT);
			break;
		case MonsterDataMgr.eMonsterType.E_SNAKE_RANGED_1:
			SnakeRangedController rangedCtrl = obj.GetComponent<SnakeRangedController>();
			rangedCtrl.SetMonsterId(nMonsterId);
			// This replaces the controller's default E_TRIGGER_RANGED mode before its Start runs,
			// so spawned ranged snakes chase instead of patrolling.
			rangedCtrl.SetAIType(SnakeRangedController.eSnakeType.E_PURSUIT);
			break;
		case MonsterDataMgr.eMonsterType.E_BOSS_LEOPARD:
			BossLeopard bossLeopardctrl = obj.GetComponent<BossLeopard>();
			bossLeopardctrl.SetMonsterId(nMonsterId);
			break;
		case MonsterDataMgr.eMonsterType.E_TANK:
			TankController tankCtrl = obj.GetComponent<TankController>();
			tankCtrl.SetMonsterId(nMonsterId);
			break;	
		case MonsterDataMgr.eMonsterType.E_SPIDER:
			SpiderController spiderCtrl = obj.GetComponent<SpiderController>();
			spiderCtrl.SetMonsterId(nMonsterId);
			break;	
		default:
			break;
		}
	}
	/// <summary>
	/// Restores the same default of 30 as the field initialiser.
	/// </summary>
	public void ResetMaxExistMonsterNum()
	{
		m_nMaxExistMonsterNum = 30;
	}
	public void SetMaxExistMonsterNum(int nValue)
	{
		// No range check: with 0 the first monster can still spawn (0 > 0 is false), while any
		// negative value blocks every spawn that honours the cap.
		m_nMaxExistMonsterNum = nValue;
	}
	public void GenerateMonster(int nMonsterId,Vector3 v3Pos,Vector2 v2Direction,bool bIgnoreForbit = false)
	{
		// bIgnoreForbit lets forced spawns bypass the cap.
		if( false == bIgnoreForbit && m_GameObjBirthPoint.transform.childCount > m_nMaxExistMonsterNum)
			return;
		MonsterDataMgr.MonsterData monsterData = MonsterDataMgr.GetInstance().GetMonsterData(nMonsterId);
		string strPath = "prefab/monster/" + monsterData.strResName;

		// On a cache miss the prefab is loaded, given its controller and deactivated, so the
		// stored template never runs Start or Update in the scene.
		GameObject obj = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
		RoleColliderController monsterCol = null;
		if(obj == null)
		{
			Object bundle = FS.Load(strPath);
			obj = Object.Instantiate(bundle) as GameObject;
			
			addMonsterComponet(obj,monsterData.nType);
			obj.SetActive(false);
			ObjCacheMgr.GetInstance().SetObject(strPath,obj);
		}
		// Each spawn clones the template, which itself stays inactive and unchanged.
		obj = (GameObject)Object.Instantiate(obj);
		obj.SetActive(true);

		// The clone must carry a RoleColliderController, otherwise the Create call at the end
		// throws.
		monsterCol = obj.GetComponent<RoleColliderController>();
		
		setControllerData(obj,monsterData.nType,nMonsterId);

		// Parenting under the birth point makes the monster count toward the cap; the zeroed
		// localPosition holds only until Create places it.
		obj.transform.parent = (m_GameObjBirthPoint.transform);
		obj.transform.localPosition = new Vector3(0,0,0);
		monsterCol.Create(v3Pos,v2Direction);
	}
	
	void GenerateMonster(int nMonsterId)
	{
		MonsterDataMgr.MonsterData monsterData = MonsterDataMgr.GetInstance().GetMonsterData(nMonsterId);
		string[] ValueY = monsterData.strBirthRangeY.Split(new char[] {'|'});
		// Birth range entries are integers doubled, so "1|3" gives a height between 2 and 6; a
		// decimal entry makes int.Parse throw.
		float fMinY = int.Parse(ValueY[0])*2;
		float fMaxY = int.Parse(ValueY[1])*2;
		float randY = Random.Range(fMinY, fMaxY); 
		// Half the visible width at the player's depth is dist·tan(fov/2)·aspect; for dist 10, fov
		// 60 and aspect 16/9 that is 10·0.577·1.78 ≈ 10.3.
		float distTemp = Mathf.Abs(Camera.main.transform.position.z - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.z);
		float halfFovRadTemp = (Camera.main.fieldOfView*0.5f)*Mathf.Deg2Rad;
		float aspectTemp = Camera.main.aspect;
		float tempValue = distTemp*Mathf.Tan(halfFovRadTemp);
		float valueX = tempValue*aspectTemp;
		// On stage id 6 the spawn point is twice as far from the camera centre.
		if(PlayerDataMgr.GetInstance().CurStageId == 6)
			valueX = valueX*2;
		// The integer Random.Range excludes its maximum, so this is 0 or 1 with even odds: the
		// left edge walks right (1,0), the right edge walks left (-1,0).
		int randTempX = Random.Range(0, 2);
		if(randTempX == 0)
		{
			GenerateMonster(nMonsterId,new Vector3(Camera.main.transform.position.x - valueX, randY, 0) ,new Vector2(1,0));
		}
		else
		{
			GenerateMonster(nMonsterId,new Vector3(Camera.main.transform.position.x + valueX, randY, 0) ,new Vector2(-1,0));
		}
	}
}

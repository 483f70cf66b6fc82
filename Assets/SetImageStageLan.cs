/*
 * Shows a stage number as digit sprites under one of two grids, picked by locale. For non-Chinese
 * locales, Start swaps in the sibling grid named Grid_En and shows the English image. SetStage
 * relies on that swap having happened, then routes to the Chinese or English digit layout.
 */
using UnityEngine;
using UnityEngine.UI;

///<summary>
/// 设置图片关卡
///</summary>
public class SetImageStageLan : MonoBehaviour
{
    public GameObject m_objGrid = null;

    public void Start()
    {
		if (!LocalMgr.GetInstance ().IsChinese) {
			Transform trans=transform;
			trans.Find ("Img_En").gameObject.SetActive (true);
			m_objGrid.SetActive (false);
			// From here on every SetStage call writes to the English grid, not to the one set in
			// the inspector.
			m_objGrid=m_objGrid.transform.parent.Find("Grid_En").gameObject;
			m_objGrid.SetActive (true);
		}
    }

    /// <summary>
    /// Up to 10 shows that number's sprite alone; above 10 shows sprite 10 plus the units digit, so
    /// 13 gives SZ_10 and SZ_3.
    /// </summary>
    private void setStageCn(int nStageId,Transform transGrid)
    {
        if (nStageId <= 10)
        {
            transGrid.GetChild(2).gameObject.SetActive(false);
            transGrid.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/SZ_" + nStageId, typeof(Sprite)) as Sprite;
        }
        else
        {
            transGrid.GetChild(2).gameObject.SetActive(true);
            transGrid.GetChild(3).gameObject.SetActive(true);
            int nVal = nStageId % 10;
            transGrid.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/SZ_" + 10, typeof(Sprite)) as Sprite;
            transGrid.GetChild(2).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/SZ_" + nVal, typeof(Sprite)) as Sprite;
        }
    }


    /// <summary>
    /// Plain decimal digits: below 10 one sprite; otherwise tens and units, so 13 gives HK_1 and
    /// HK_3. Stage 10 takes the two-digit path.
    /// </summary>
    private void setStageEn(int nStageId, Transform transGrid)
    {
        if (nStageId < 10)
        {
            transGrid.GetChild(2).gameObject.SetActive(false);
			transGrid.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/HK_" + nStageId, typeof(Sprite)) as Sprite;
        }
        else
        {
            transGrid.GetChild(2).gameObject.SetActive(true);
            int nValTens = nStageId / 10;
            int nValUnit = nStageId % 10;
			transGrid.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/HK_" + nValTens, typeof(Sprite)) as Sprite;
			transGrid.GetChild(2).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/HK_" + nValUnit, typeof(Sprite)) as Sprite;
        }
    }

    public void SetStage(int nStageId)
    {
        Transform trans = m_objGrid.transform;
        if (LocalMgr.GetInstance().IsChinese)
        {
            setStageCn(nStageId, trans);
        }
        else
        {
            setStageEn(nStageId, trans);
        }
        
    }
}

/*
 * Shows a stage number as digit sprites under a grid that must have exactly four children. Stages
 * up to 10 use one sprite in child 1 and hide child 2. Higher stages put sprite 10 in child 1 and
 * the units digit in child 2, so 13 shows sprite 10 followed by sprite 3.
 */
using UnityEngine;
using UnityEngine.UI;

///<summary>
/// 设置图片关卡
///</summary>
public class SetImageStage : MonoBehaviour
{
    public GameObject m_objGrid = null;

    public void SetStage(int nStageId)
    {
        Transform trans = m_objGrid.transform;
        if (trans.childCount != 4)
        {
            Debug.LogError("SetStage error1!");
            return;
        }
        if (nStageId <= 10)
        {
            trans.GetChild(2).gameObject.SetActive(false);
            trans.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/SZ_" + nStageId, typeof(Sprite)) as Sprite;
        }
        else
        {
            trans.GetChild(2).gameObject.SetActive(true);
            trans.GetChild(3).gameObject.SetActive(true);
            int nVal = nStageId % 10;
            trans.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/SZ_" + 10, typeof(Sprite)) as Sprite;
            trans.GetChild(2).GetChild(0).GetComponent<Image>().sprite = Resources.Load("sprite/num/SZ_" + nVal, typeof(Sprite)) as Sprite;
        }
    }
}

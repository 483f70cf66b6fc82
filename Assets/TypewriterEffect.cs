/*
 * Types dialogue into the attached Text one character at a time. The text ids are resolved to
 * strings when the dialogue starts. A coroutine reveals each line, pausing per character and
 * between lines, and then invokes the end handler. ShowImmediate cancels the typing, shows one
 * full text and invokes its handler at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///<summary>
///脚本插在挂有Text组件的游戏物体上
///</summary>
[RequireComponent(typeof(Text))]
public class TypewriterEffect : MonoBehaviour
{
    public delegate void NotifyDialogEndHandler();
    public event NotifyDialogEndHandler OnNotifyDialogEnd;

    public int[] m_nArrPlotTextId;                    //显示的文本内容
    public float m_fShowTimesPerWord;           //显示每个字符的时间间隔

    public float m_fTimeSpacePerLine;
    private Text m_textShow;                       //需要挂载上去的文本组件
    private List<string> m_listText = new List<string>();

    public void StartDialog(int[] nArrPlotTextId, float fTimesPerWord,float fTimesPerLine, NotifyDialogEndHandler handle)
    {
        m_listText.Clear();
        
        gameObject.SetActive(true);

        m_nArrPlotTextId = nArrPlotTextId;
        m_fShowTimesPerWord = fTimesPerWord;
        m_fTimeSpacePerLine = fTimesPerLine;
        // Assigning replaces any earlier handler, so only the latest caller gets notified.
        OnNotifyDialogEnd = handle;

        m_textShow = GetComponent<Text>();
        for (int i = 0; i < m_nArrPlotTextId.Length; ++i)
        {
            m_listText.Add(PlotTextMgr.GetInstance().GetText(m_nArrPlotTextId[i]));
        }

        StartCoroutine("showDialog");
    }

    public void ShowImmediate(int nDialogId, NotifyDialogEndHandler handle = null)
    {
        StopCoroutine("showDialog");

        gameObject.SetActive(true);
        m_textShow = GetComponent<Text>();
        // Forces full opacity, keeping the existing colour.
        m_textShow.color = new Color(m_textShow.color.r, m_textShow.color.g, m_textShow.color.b, 1f);
        m_textShow.text = PlotTextMgr.GetInstance().GetText(nDialogId);

        OnNotifyDialogEnd = handle;
        if (OnNotifyDialogEnd != null) OnNotifyDialogEnd();
    }

    //对话内容协程
    IEnumerator showDialog()
    {
        for (int i = 0; i < m_listText.Count; ++i)
        {
            for (int j = 0; j < m_listText[i].Length; ++j)
            {
                // Each line replaces the previous one. At 0.05 s per character, "abc" shows "a",
                // "ab" and "abc", each held 0.05 s, then waits the line pause.
                m_textShow.text = m_listText[i].Substring(0, j+1);
                yield return new WaitForSeconds(m_fShowTimesPerWord);
            }

            yield return new WaitForSeconds(m_fTimeSpacePerLine);
        }

        if (OnNotifyDialogEnd != null) OnNotifyDialogEnd();
    }
}

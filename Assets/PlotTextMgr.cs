/*
 * Lazily created singleton that loads plot text rows from configs/plot_text, or plot_text_en when
 * the language is not Chinese, into a dictionary keyed by integer id, and returns the text for an
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using selneRo.Script.File;

public class PlotTextMgr
{
    /// <summary>
    /// 剧情文本数据
    /// </summary>
    public class plotTextData
    {
        public string text;
    }

    private static PlotTextMgr instance = null;

    private Dictionary<int, plotTextData> m_dictPlotTextData = new Dictionary<int, plotTextData>();

    public static PlotTextMgr GetInstance() 
    {
        if (instance == null) 
        {
            instance = new PlotTextMgr();
        }

        return instance;
    }

    public PlotTextMgr() 
    {
        loadData();
    }

    /// <summary>
    /// 加载剧情文本数据
    /// </summary>
    private void loadData()
    {
        string loadPath = "configs/plot_text";
        if (!LocalMgr.GetInstance().IsChinese) loadPath += "_en";
        CSVReadMgr<plotTextData>.ToGetDictionary(m_dictPlotTextData, loadPath);
    }

    public string GetText(int nTextId) 
    {
        // Unknown ids return null rather than throwing.
        if (m_dictPlotTextData.ContainsKey(nTextId))
        {

            string strVal = m_dictPlotTextData[nTextId].text;
            if (!LocalMgr.GetInstance().IsChinese)
            {
                // For non-Chinese text each full-width comma becomes a comma and space: "A，B"
                // gives "A, B".
                if (strVal.Contains("，")) strVal = strVal.Replace("，", ", ");
            }
            return strVal;
        }
        else
            return null;
    }
}

/*
 * Stage card in a horizontal selector. Each frame it scales the card and darkens its cover by the
 * card's distance from screen center on x. A click while the card is centered stores
 * m_nCurStageId, shows the loading panel and stops all audio. The stage id comes from
 * SliderControl.OnNotifySelectStage, which is subscribed in Awake and removed only in OnDestroy,
 * so ids arrive even while the card is inactive.
 */
using UnityEngine;

namespace selneRo.Script.Battle.Effect{
	class StageItemEffect : MonoBehaviour{
		public int m_nCurStageId = 0;
		
		private Transform m_trans;
		private UnityEngine.UI.RawImage m_imgCover;
		
		private Vector3 m_v3CenterPos;
		
		void Awake()
		{
			SliderControl.OnNotifySelectStage += OnNotifySelectStage;			
		}
		
		void Start()
		{
			m_trans = transform;
			
			m_imgCover = m_trans.GetChild(0).GetComponent<UnityEngine.UI.RawImage>();
			// Only x is compared, and Screen.width / 2 is integer division.
			m_v3CenterPos.x = Screen.width / 2;
			
			this.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
		}
		
		void OnDestroy()
		{
			SliderControl.OnNotifySelectStage -= OnNotifySelectStage;
		}
		
		void OnNotifySelectStage(int nStageId)
		{
			m_nCurStageId = nStageId;
		}
		
		void Update()
		{
			float fOffX = Mathf.Abs(m_v3CenterPos.x - m_trans.position.x);
			
			if (fOffX < 10.0f)
			{
				m_trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_imgCover.color = new Color(0.0f, 0.0f, 0.0f, 0f);
			}
			else if (fOffX < 400)
			{
				// fDC runs from 1 at 10 pixels to 0 at 400 pixels. Example: 205 gives 0.5, so
				// scale 0.8 and cover alpha 0.35.
				float fDC = (400 - fOffX) / 390;
				m_trans.localScale = new Vector3(0.6f + 0.4f * fDC, 0.6f + 0.4f * fDC, 1.0f);
				m_imgCover.color = new Color(0.0f, 0.0f, 0.0f, 0.7f * (1 - fDC));
			}
			else
			{
				m_trans.localScale = new Vector3(0.6f, 0.6f, 1.0f);
				m_imgCover.color = new Color(0.0f, 0.0f, 0.0f, 0.7f);
			}
		}
		
		public void OnClick()
		{
			float fOffX = Mathf.Abs(m_v3CenterPos.x - m_trans.position.x);
			
			// This uses the same 10 pixel rule that Update uses for full size.
			if (fOffX < 10.0f)
			{
				PlayerDataMgr.GetInstance().CurStageId = m_nCurStageId;
				PanelLoading.GetInstance().ShowPanel();
				galvaTra.Audio.AudioController.GetInstance().StopAll();
			}
		}
	}
}

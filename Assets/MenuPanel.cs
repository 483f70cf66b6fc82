using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuPanel : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
    }
	
    // Update is called once per frame
	void Update () {
        
    }
    
    public void OnClickStart()
    {
        // Both stages load the same scene; only the stage id set before loading differs.
        PlayerDataMgr.GetInstance().CurStageId = 1;
        SceneManager.LoadScene("Battle_new");
    }

    public void OnClickStart2()
    {       
        PlayerDataMgr.GetInstance().CurStageId = 2;
        SceneManager.LoadScene("Battle_new");
    }
}

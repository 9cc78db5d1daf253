using UnityEngine;
using System;

public class TestPrompt : MonoBehaviour {

	 // Update is called once per frame
    void Update()
    {
		if (Input.GetKeyUp(KeyCode.T)){
	    	// The final array names this class's own Test and Test2 methods, paired by position
	    	// with the this entries in the targets array.
	    	MGUI.Prompt(true, "Message_ NBNVN BDAFLKSDNS DVS<DMV", "Detail_ sdsfbxcvbxcxcvzvcxzvzxvxzvxzvczxcvxv", new string[]{"Test","Test2"}, new MonoBehaviour[]{this,this},new string[]{"Test","Test2"});
		}
		if (Input.GetKeyUp(KeyCode.Y)){
	    	// Y passes an empty detail string and a single button.
	    	MGUI.Prompt(false, "Message_JHJHB JNKJS NCLKSNCL KSM CLKHGYS CGHJS", String.Empty, new string[]{"Test"}, new MonoBehaviour[]{this},new string[]{"Test"});
    	} if (Input.GetKeyUp(KeyCode.U)){
	    	MGUI.Prompt(true, "Message_NBNVN\nBDAFLKSDNS DVSD MV", "Detail_sdsfbxcvbxcxcvzvcxzvzxvxzvxzvczx\ncvxvsdsfbxcvbxcxcvzv\ncxzvzxvxzvxzvczxcvxvsdsfbxcvbxcxcvzvcxzv\nzxvxzvxzvczxcvxvsdsfbxcvbxcxcvzv\ncxzvzxvxzvxzvczxcvxvsdsfbxcvbxcxcvzvcx\nzvzxvxzvxzvczxcvxv", new string[]{"Test","Test2"}, new MonoBehaviour[]{this,this},new string[]{"Test","Test2"});
    	}	
    	if (Input.GetKeyUp(KeyCode.I)){
	    	MGUI.Prompt(false, "Message_NBNVN\nBDAFLKSDNS DVSD MV", "Detail_sdsfbxcvbxxzvxzvczx\ncvxvsdxcvxvsdsfbxcvbxcxcvzv\ncxzvzxvxzvxzvczxcvxvsdsfbxcvbxcxcvzvcx\nzvzxvxzvxzvczxcvxv", new string[]{"Test","Test2"}, new MonoBehaviour[]{this,this},new string[]{"Test","Test2"});
    	}
    	if (Input.GetKeyUp(KeyCode.O)){
    		MGUI.Prompt("Message_NBNVN\nBDAFLKSDNS DVSD MV", "Detail_sdsfbxcv bxxzvxcvbx cxcvzvcx\nzvzxvxzvxzvczxcvxv");
    	}
	}

	void Test(){
		Debug.Log("Test");
	}

	public void Test2(){
		Debug.Log("Test2");
	}
}

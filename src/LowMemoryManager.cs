using UnityEngine;

public class LowMemoryManager : MonoBehaviour {

	public void ReceivedMemoryWarning(string message) {
		Debug.Log("Low memory warning received");
		// Unloading is asynchronous; prefs are saved at once so data survives if the process is
		// then killed.
		Resources.UnloadUnusedAssets();
		PlayerPrefs.Save();
	}

}

using UnityEngine;

public class LowMemoryManager : MonoBehaviour {

	public void ReceivedMemoryWarning(string message) {
		Debug.Log("Low memory warning received");
		// Unloading is asynchronous; saving prefs first-class keeps data if the process is then
		// killed.
		Resources.UnloadUnusedAssets();
		PlayerPrefs.Save();
	}

}

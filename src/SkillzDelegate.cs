using UnityEngine;


public class SkillzDelegate : MonoBehaviour {

	public static SkillzManager.SkillResult OnStartGame;

	public void receiveSkillzMessage(string message) {
		#if UNITY_ANDROID && !UNITY_EDITOR
		Debug.Log("receiveSkillzMessage: " + message);
		// Send JSON to delegates
		OnStartGame(message);
		#endif
	}
}

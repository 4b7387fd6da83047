using UnityEngine;
using System.Collections.Generic;

public class AndroidSkillzClient:ISkillzFactory {

	bool skillzGame;
	public static SkillzManager.SkillResult SkillzWillExit = (string a)=>{};
	static SkillzManager.SkillResult gi;

	public void AssignSkillzTournamentWillBegin(SkillzManager.SkillResult tournamentWillBeginDelegate){
		SkillzDelegate.OnStartGame += tournamentWillBeginDelegate;
	}
	
	public void AssignSkillzWillExit(SkillzManager.SkillResult willExitDelegate){
		SkillzWillExit += willExitDelegate;
	}

	public bool GetSkillzGame(){
		return skillzGame;
	}
	
	public void SetSkillzGame(bool skillzGameParam){
		skillzGame = skillzGameParam;
	}

	public void Init(string id, SkillzManager.SkillzEnvironment environment) {
		#if UNITY_ANDROID && !UNITY_EDITOR
		SkillzAndroid.Init(Application.unityVersion);
		Debug.Log("CheckBaseManifest");
		SkillzAndroid.CheckBaseManifest();
		Debug.Log("CheckGCMManifest");
		SkillzAndroid.CheckGCMManifest();
		
		if(!SkillzAndroid.IsGCMRegistered()){
			Debug.Log("RegisterGCM");
			SkillzAndroid.RegisterGCM();
		}
		#endif
	}

	//  Launch
	// ************************************
	public void Launch(SkillzManager.SkillzOrientation orientation){
		#if UNITY_ANDROID && !UNITY_EDITOR
		SkillzAndroid.StartSkillzActivity();
		#endif
	}
	
	// Display Result
	// ************************************
	public void DisplayResult(int score){
		// Send back result
		SkillzWillExit(score.ToString());
		Dictionary<string, string> result = new Dictionary<string, string>();
		result.Add("score", score.ToString());
		#if UNITY_ANDROID && !UNITY_EDITOR
		SkillzAndroid.ReportFinalScore(result);
		#endif
	}
	
	// Abort
	// ************************************
	public void AbortGame(){
		#if UNITY_ANDROID && !UNITY_EDITOR
		SkillzAndroid.AbortGame(true);
		#endif
	}
	
	// Random Number
	// ************************************
	public int Random(int min, int max){
		return SkillzAndroid.Random.Range(min,max);
	}
}

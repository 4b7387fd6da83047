using UnityEngine;

/*
 *
 * Plugin for Skillz integration
 * Version 2.1
 *
 */
public class SkillzManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, and the object survives scene loads, so the last SkillzManager to wake is the
	/// one kept.
	/// </summary>
	public static SkillzManager instance;
	public delegate void SkillResult(string param);

	public enum SkillzEnvironment{None=0, SkillzSandbox=1, SkillzProduction=2};
	public enum SkillzOrientation{None=0, SkillzLandscape=1, SkillzPortrait=2}

	// Pattern to get correct client for current build
	private static readonly ISkillzFactory factory = new AndroidSkillzClient();

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}


	//  *****************************
	//  * Skillz required functions *
	//  *****************************
	//
	// MUST implement all functions in this class
	// Please follow instructions to integrate in desired platform
	//


	// Register functions to be called when skillz is ready and
	// right before the game closes
	public static void SkillzTournamentWillBegin(SkillResult action){
		// Handlers are added, not replaced, so registering the same handler twice runs it twice.
		factory.AssignSkillzTournamentWillBegin(action);
	}

	public static void SkillzWillExit (SkillResult action)
	{
		factory.AssignSkillzWillExit(action);
	}


	// Flag inditcating if client came from skillz
	public static bool SkillzGame {
		get { 
			return factory.GetSkillzGame();
		}
		set {
			// Only stores the flag; setting it does not start or end a tournament.
			factory.SetSkillzGame(value);
		}
	}

	// Call during Awake to init Skillz Client
	public static void Init(string id, SkillzEnvironment environment){
		factory.Init(id, environment);
	}
	
	// Called by skillz for tournaments
	public static void Launch(SkillzOrientation orientation){
		factory.Launch(orientation);
	}

	// Return result to Skillz Platform
	public static void DisplayResult(int score){
		// The will-exit handlers get the score as text before it is reported.
		factory.DisplayResult(score);
	}

	// Provided way to abort a tournament at anytime
	public static void AbortGame(){
		factory.AbortGame();
	}

	// random number from min to (max-1)
	public static int Random(int min,int max){
		return factory.Random(min,max);
	}

}

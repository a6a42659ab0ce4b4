using UnityEngine;

/// <summary>
/// Define Battle Result
/// </summary>
public class BattleResult
{
	/// <summary>
	/// attacker's userid
	/// </summary>
	public string AttackerName;
	
	/// <summary>
	/// defencer's userid
	/// </summary>
	public string DefencerName;
	
	/// <summary>
	/// the amount of gold that attacker can get.
	/// </summary>
	public int CanGetGold;
	
	/// <summary>
	/// the acutal amount of gold that attacker can get.
	/// </summary>
	public int GetGold;
	
	/// <summary>
	/// the amount of mine that attacker can get.
	/// </summary>
	public int CanGetMine;
	
	/// <summary>
	/// the actual amount of mine that attacker can get.
	/// </summary>
	public int GetMine;
	
	/// <summary>
	/// the amount of Spring that attacker can get.
	/// </summary>
	public int CanGetSpring;
	
    /// <summary>
	/// the actual amount of Spring that attacker can get.
	/// </summary>
	public int GetSpring;
	
	/// <summary>
	/// the acutal number of stars that attacker get.
	/// </summary>
	public int Star;
	
	/// <summary>
	/// the attacker competitive number
	/// </summary>
	public int AttackerCompetitive;
	
	/// <summary>
	/// the defencer competitive number
	/// </summary>
	public int DefencerCompetitive;
	
	/// <summary>
	/// the attacker get competitive number
	/// </summary>
	public int AttackerGetCompetitive;
	
	/// <summary>
	/// the defencer get competitive number
	/// </summary>
	public int DefencerGetCompetitive;
}

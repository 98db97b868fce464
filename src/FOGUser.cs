/*
 * Plain data holder for a user record, with zero, empty and false defaults.
 */
using UnityEngine;

public class FOGUser {
	public double userId = 0;
	public string userName = System.String.Empty;
	public double xp = 0;
	public double coins = 0;
	public bool isAdmin = false;
	public string country = System.String.Empty;
}

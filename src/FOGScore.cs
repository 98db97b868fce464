/*
 * Plain data holder for one score entry, with zero and empty defaults.
 */
using UnityEngine;

public class FOGScore {
	public double userId = 0;
	public string userName = System.String.Empty;
	public double score = 0;
	public double time = 0;
	public double rank = 0;
}

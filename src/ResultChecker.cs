using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using Newtonsoft.Json;

/// <summary>
/// Holds the paytable variant of the machine: draws the faces each spin stops on and pays the lines.
/// </summary>
public class ResultChecker {
	private Variation variation;

	public void loadTable(int variant) {
		variation = JsonConvert.DeserializeObject<Variation>(Resources.Load<TextAsset>("tables/variation" + variant).text);
	}

	/// <summary>
	/// payline gets the three faces, as boxed ints, drawn from the weight table, or null where the
	/// variation has none.
	/// </summary>
	public void getWinResult(int spinCount, out ArrayList payline) {
		int[] faces = variation.getWeightedFaces();
		payline = faces == null ? null : new ArrayList(faces);
	}

	/// <summary>
	/// Sums the payout of the lines that match. The bet arrives zero-based.
	/// </summary>
	public float processResult(string[][] lines, float bet) {
		float payout = 0;
		foreach(string[] line in lines) {
			int linePayout = variation.getPayout((int)bet + 1, line.Select(name => Array.IndexOf(variation.symbolNames, name)).ToArray());
			if(linePayout != -1) {
				payout += linePayout;
			}
		}
		return payout;
	}
}

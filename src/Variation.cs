using System;
using System.Linq;
using UnityEngine;

public class Variation
{
	public string[] symbolNames;
	public string machineName;
	
	public int luckyCoinReRoll = 10;

	public float[] luckyCoinChance = {0.5f,0.25f,0.125f};
	/// <summary>
	/// Each entry lists three faces and then a count of occurrences.
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	private int[][] weightTable;	// { {face 0, face 1, face 2}, number of occurences }
	
	/// <summary>
	/// Each entry is three faces, -1 meaning any face, and then a payout for a bet of 1.
	/// </summary>
	public int[][] paytable;		// { {reel0 face, reel1 face, reel2 face}, total payout }
	public int seedCapital;
	public int luckyCoinBonus;
	private int[] symbolSequence; 
	private int symbolSequenceIndex;

	/// <summary>
	/// Returns the first matching row, so more specific rows have to come before wildcard rows.
	/// </summary>
	private int match(int[] payline){

		for(int i=0;i<paytable.Length;i++){
			if(payline[0] == paytable[i][0] || paytable[i][0] == -1){
				if(payline[1] == paytable[i][1] || paytable[i][1] == -1){
					if(payline[2] == paytable[i][2] || paytable[i][2] == -1){
						return i;
					}
				}
			}
		}
		return -1;
	}

	public int getPayout(int bet, int[] payline){
		int index = match(payline);
		if(index == -1){
			return -1;
		}
		return paytable[index][3]*bet;
	}
	
	public int getBonus (int bet) {
		int winBonus = 0;
		// A draw between 0 and 1 passes with the bet's luckyCoinChance.
		if(bet > 0 && bet < 4 && UnityEngine.Random.Range(0f, 1f) <= luckyCoinChance[bet - 1]){
			winBonus =  luckyCoinBonus;
		}
		
		return winBonus;
	}
	
	/// <summary>
	/// Draws the faces of the next spin from the weight table: symbolSequence holds each entry's index
	/// as often as it occurs, shuffled, so over one pass each entry comes up exactly its count. Null
	/// without a weight table.
	/// </summary>
	public int[] getWeightedFaces(){
		if(weightTable == null){
			return null;
		}
		if(symbolSequence == null || symbolSequenceIndex >= symbolSequence.Length){
			symbolSequence = Enumerable.Range(0, weightTable.Length).SelectMany(i => Enumerable.Repeat(i, weightTable[i][3])).OrderBy(i => UnityEngine.Random.Range(0f, 1f)).ToArray();
			symbolSequenceIndex = 0;
		}
		return weightTable[symbolSequence[symbolSequenceIndex++]].Take(3).ToArray();
	}
	
	/// <summary>
	/// Needs at least three paytable rows. Rows 1, 0 and 2 give the faces shown above, on and below
	/// the line for each reel.
	/// </summary>
	public int[] getInitialFaces(){
		return new int[]{paytable[1][0],paytable[0][0],paytable[2][0],
										paytable[1][1],paytable[0][1],paytable[2][1],
										paytable[1][2],paytable[0][2],paytable[2][2]};
		
	}
}

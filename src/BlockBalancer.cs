/*
 * Chooses block colours to drop and decides when a healing block should drop. PreDraw can fill
 * fixed index sequences once, and NextBase and NextSpecial then cycle through them by drop count;
 * otherwise they pick at random, either evenly or favouring colours that have dropped less. Active
 * skill buffs can replace a pick. Every pick updates the per-colour counts and drop totals, which
 * Aggregate and ShouldHeal read later.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドロップブロック用
/// </summary>
public class BlockBalancer : MonoBehaviour {

	public CoreGameSystem core;
	public RandomTable rand;

	[Range(0f, 20f)]
	public float healChance = 0.7f;
    public float healExtraChance;
    public int dropBase;
    public int dropSpecial;
    public int dropHeal;
	/// <summary>
	/// Per-colour drop counts for basic blocks, incremented on every NextBase call and fed to
	/// Aggregate.
	/// </summary>
	public int[] weights = new int[4];
	public int[] special = new int[3];

	/// <summary>
	/// Once filled, these sequences take priority over random picks.
	/// </summary>
	private List<int> preBasic = new List<int>();
	private List<int> preSpecial = new List<int>();

    [HideInInspector]
    public float pcent;

	private void Reset() {
		weights = new int[4];
		special = new int[3];
	}
	
	/// <summary>
	/// Returns the first index whose cumulative bound exceeds the roll; with bounds
	/// {8192,16384,24576,32768} a roll of 10000 gives index 1.
	/// </summary>
	private int NextIdx(int[] w, int n) {
		int val = rand.Next( RandomTable.RT_KEY_PUSHBLOCK, n) % w[w.Length - 1];
		for (int i = 0; i < w.Length; i++)	{
			if (val < w[i])	{
				return i;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Fills each list only while it is empty, so calling again never reshuffles.
	/// </summary>
	public void PreDraw(int drawBasic = 8192, int drawSpecial = 1024) {
		if (preBasic.Count <= 0) {
			int idx = 0;
			int[] b = new int[] {
				drawBasic,
				drawBasic * 2,
				drawBasic * 3,
				drawBasic * 4
			};
			for (int m = 0; m < drawBasic; m++) {
				idx = NextIdx(b, m);
				b[idx]--;
				preBasic.Add(idx);
			}
		}
		if (preSpecial.Count <= 0) {
			int num2 = 0;
			int[] numArray2 = new int[]
			{
				drawSpecial,
				drawSpecial * 2,
				drawSpecial * 3
			};
			for (int m = 0; m < drawSpecial; m++)
			{
				num2 = NextIdx(numArray2, m);
				numArray2[num2]--;
				preSpecial.Add(num2);
			}
		}
	}
	
	internal int NextBase( List<GameEngine_Pet.Skill.BuffDropBlocks> buffs = null ) {
		int idx = 0;
		if ( 0 < preBasic .Count ) {
			// The drop count wraps around the sequence, so picks repeat with its length.
			idx = ( dropBase %  preBasic .Count ) ;
			idx =  preBasic [ idx ] ;
		} else {
			// With balancing off, the bounds {1,2,3,4} make every colour equally likely.
			int[] v = ( Config .balanceBlocks == false ) ? new int [] {
					1,
					2,
					3,
					4
				} : Aggregate(dropBase, weights);
			
			int val = rand.Next( RandomTable.RT_KEY_PUSHBLOCK, dropBase) % v[3];
			for (idx = 0; idx < 4; idx++) {
				if (val < v[idx]) {
					break;
				}
			}
		}

		// Only the first Basic buff targeting the pick whose replacement lies in 0..3 applies.
		if ( null != buffs && 0 < buffs .Count ) {
			foreach ( GameEngine_Pet .Skill .BuffDropBlocks b in buffs ) {
				if ( null == b ) { continue; }
				if ( false == ( b is GameEngine_Pet .Skill . BuffDropBlocks.Basic )) { continue; }
				if ( b .IsTarget( idx ) ) {
					int replace = b. ChangeDrop( idx ) ;
					if ( ( 0 <= replace ) && ( replace < 4 ) ) {
						idx = replace;
						break;
					}
				}
			}
		}
		weights[idx]++;
			
		dropBase++;
		return idx;
	}
	
	internal int NextSpecial( List<GameEngine_Pet.Skill.BuffDropBlocks> buffs = null ) {
		int idx = 0;
		if ( 0 < preSpecial .Count ) {
			idx = ( dropSpecial %  preSpecial .Count ) ;
			idx =  preSpecial [ idx ] ;
		} else {
			int[] w = ( Config .balanceBlocks == false ) ? new int [] {
					1,
					2,
					3
				} : Aggregate(dropSpecial, special);
			idx = rand.Next( RandomTable.RT_KEY_PUSHBLOCK, dropSpecial) % w[2];
			for (int i = 0; i < 3; i++) {
				if (idx < w[i]) {
					idx = i;
					break;
				}
			}
		}
		
		if ( null != buffs && 0 < buffs .Count ) {
			foreach ( GameEngine_Pet .Skill .BuffDropBlocks b in buffs ) {
				if ( null == b ) { continue; }
				if ( false == ( b is GameEngine_Pet .Skill . BuffDropBlocks.Special )) { continue; }
				if ( b .IsTarget( idx ) ) {
					idx = b. ChangeDrop( idx ) ;
					break;
				}
			}
		}
		special[idx]++;
		dropSpecial++;
		// Maps the special index to the block code returned to the caller.
		switch (idx) {
			case 0:
				return 211;
			case 1:
				return 221;
			case 2:
				return 241;
		}
		return 211;
	}

	/// <summary>
	/// 下落したドロップブロック数（通常＋ガチャ）を元に確率で帰宅ブロックの落下を確定する
	/// </summary>
	/// <returns><c>true</c>, if heal was shoulded, <c>false</c> otherwise.</returns>
	internal bool ShouldHeal() {
		if (healChance > 0) {
			int droppedBlockCount = dropBase + dropSpecial;
			pcent = healChance;
			pcent /= 100;
			// With healChance 0.7, interval is 142; 284 drops give a coefficient of 4, and one
			// heal so far gives pcent 0.007 + 3 × 0.007 = 0.028.
			int interval = Mathf.FloorToInt(100 / healChance);
			float coefficient = (float)droppedBlockCount / (float)interval * 2.0f;
			pcent += (coefficient - dropHeal) * (healChance / 100);
			
			if ( 1 < healExtraChance ) {
				pcent *= healExtraChance;
			}
			foreach ( GameEngine_Pet.Skill.BuffDropHeal.Extra buff in core.GetAllBuffs<GameEngine_Pet.Skill.BuffDropHeal.Extra>( true ,true ,true ,true ,true ,true  ) ) {
				pcent += buff. percent / 100.0f;
			}
			
			// Force buffs overwrite the computed chance, so the last one listed wins.
			foreach ( GameEngine_Pet.Skill.BuffDropHeal.Force buff in core.GetAllBuffs<GameEngine_Pet.Skill.BuffDropHeal.Force>( true ,true ,true ,true ,true ,true  ) ) {
				pcent = buff. percent / 100.0f;
			}

			
			if (droppedBlockCount <= 0 || pcent <= 0) {
				return false;
			}
			
			// Drops a heal while the healed share of drops is below pcent: 1/284 is below 0.028,
			// so this returns true.
			if ( ( ((float)dropHeal) / ((float)droppedBlockCount)) < pcent ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 関数を噛ますとドロップの合計が番兵を含めて減る
	/// </summary>
	/// <returns>The aggregate.</returns>
	/// <param name="dropped">Dropped.</param>
	/// <param name="weights">Weights.</param>
	private int[] Aggregate(int dropped, int[] weights) {
		// A colour dropped less gets a wider range. Dropped 10 with counts {4,3,2,1} gives bounds
		// {7,15,24,34}, so colour 3 owns 10 values. The +1 keeps every range at least one wide.
		int sum = 0;
		int[] m = new int[weights.Length];
		for (int idx = 0; idx < weights.Length; idx++) {
			m[idx] = dropped - weights[idx];
			sum += m[idx] + 1;
			m[idx] = sum;
		}
		return m;
	}

}

/*
 * Chooses the blocks for an automatic attack. CalculateBlockList runs as a coroutine. It wraps
 * each usable block in a Vertex and links each Vertex to its neighbours. DFS then gathers
 * connected groups of one colour, together with compatible special blocks, and groups of three or
 * more are kept. Groups are tried in descending AreaScore order, and findPath with pathSearch
 * traces the heaviest simple chain through each one until a chain of at least three is found; that
 * chain's blocks go to the callback. The search state lives in shared fields that every run
 * overwrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Use to Calculate the maximum erase blocks, and calculate the automatic attack rout.
/// </summary>
public class AutoBattleMachine:MonoBehaviour {
	/// <param name="adj"> branch Vertex. </param>
	private void DFS(Vertex adj)
	{
		// Connect branch, recursive boot.
		//加入下一個方塊
		if(!adj.block.isSpecialBlock() && !adj.block.isEnemyBlock() && checkingType == BlockType.NONE)
			checkingType = (BlockType)adj.block._type;
		// Only the first special block met sets checkingSpecialBlock; every later special in the
		// area must be compatible with it through checkSpecialBlockConnect.
		if(adj.block.isSpecialBlock() && checkingSpecialBlock == BlockType.NONE)
			checkingSpecialBlock = (BlockType)adj.block._type;

		// An enemy block can join the area, but the search never expands past it.
		if(adj.block.isEnemyBlock())
			return;

		foreach(Vertex nextV in adj.AdjList) {
			if (!areaVisitList.Contains (nextV) || (nextV.block.isSpecialBlock () && !areaVisitList.Contains(nextV))) {
				// From a normal block, any linked neighbour is taken. From a special block, only
				// another special or a block of the area's colour is taken, so a special cannot
				// bridge to a second colour.
				if ((!adj.block.isSpecialBlock ()) || // 普通 -> 任何
					nextV.block.isSpecialBlock () || // 特殊 -> 任何
					(checkingType != BlockType.NONE && nextV.block._type == (int)checkingType) // 任何 -> 正確顏色
				) {
					// A special neighbour is taken only when no special has been met yet or when
					// its type is in the same family as the first special.
					if ((checkingSpecialBlock == BlockType.NONE || !nextV.block.isSpecialBlock ()) ||
						checkSpecialBlockConnect (checkingSpecialBlock, (BlockType)nextV.block._type)) {
						//現在類別為空值
						if (nextV.block.isSpecialBlock () && checkingSpecialBlock == BlockType.NONE)
							checkingSpecialBlock = (BlockType)nextV.block._type;

						if (!areaVisitList.Contains (nextV))
							areaVisitList.Add (nextV);
						// Only normal, non-enemy blocks go into visitList, which stops them from
						// starting new areas; special blocks are never added there and can appear
						// in several areas.
						if (!nextV.block.isSpecialBlock () && !nextV.block.isEnemyBlock() && !visitList.Contains (nextV))
							visitList.Add (nextV);

						pathCount++;
						totalDFSTime++;

						DFS (nextV);
					}
				}
			}
		}
	}

	#region 路徑演算法
	/// <summary>
	/// Runs pathSearch only from the vertices with the fewest neighbours, yielding a frame after
	/// each start, and leaves the heaviest chain found in maxPath.
	/// </summary>
	private IEnumerator findPath(VertexArea area)
	{
		List<Vertex> adjList = area.ADJ_list.OrderBy (key=>key.AdjList.Count).ToList();
		// AdjList counts every linked neighbour, not only those in the area. For example, counts
		// 1, 2, 2, 3 give minScore 1, so only that one end vertex is tried.
		int minScore = adjList [0].AdjList.Count;

		pathSearchingCount = 0;
		maxPath = new VertexArea ();
		flowingList = new Stack<Vertex> ();

		foreach (Vertex item in adjList) {
			if (item.AdjList.Count == minScore) {
				pathSearch (item, area);
				yield return new WaitForEndOfFrame ();
			}
		}

		printPath (maxPath.ADJ_list, "------- Final Path ---------("+maxPath.PathWeight+")--[Search Count:" + pathSearchingCount + "]--\n");
		Utility.Trace ("範圍找尋次數: " + totalDFSTime + ", 路徑找尋次數:" + pathSearchingCount + "\n總次數:" + (totalDFSTime + pathSearchingCount));
		yield return null;
	}

	/// <summary>
	/// Backtracking search over the simple paths inside the area, with flowingList as the current
	/// path. Returning true unwinds the whole search; it happens when the loop limit is reached,
	/// when a path covers the whole area, or when the start vertex is popped.
	/// </summary>
	private bool pathSearch(Vertex targetPoint,VertexArea searchingArea)
	{
		if (!flowingList.Contains (targetPoint)) {
			flowingList.Push (targetPoint);
			pathSearchingCount++;

			if (pathSearchingCount >= ConstValue.autoBattleMachineLoopLimit) {
				Utility.Trace ("Loop 次數上限完結 (" + ConstValue.autoBattleMachineLoopLimit + " 次)");
				return true;
			}

			printPath (flowingList, "------Flow Path: ");

			VertexArea mapArea = new VertexArea (flowingList);

			// VertexArea.Max compares PathWeight only and keeps the new path on a tie.
			maxPath = VertexArea.Max(maxPath, mapArea);

			// Every weight is positive, so a path holding every vertex of the area cannot be
			// beaten.
			if (mapArea.ADJ_list.Count == searchingArea.ADJ_list.Count) {
				Utility.Trace ("提早完結");
				return true;
			}
		} else {
			// 已走過
			return false;
		}

		foreach (Vertex item in targetPoint.AdjList) {
			if (searchingArea.contains (item) && !flowingList.Contains (item) && pathSearch (item, searchingArea)) {
				return true;
			}
		}

		// Popping removes this vertex to backtrack; an empty stack afterwards means every path
		// from the start vertex has been tried.
		if (targetPoint == flowingList.Pop ()) {
			printPath (flowingList, "------Flow Path: ");

			if (flowingList.Count == 0) {
				return true;
			}
		}
		return false;
	}

	private void printPath(Stack<Vertex> pathStack,string header)
	{
	}

	private void printPath(List<Vertex> printList,string header)
	{
	}
	#endregion

	#region 自動戰鬥機用方塊值
	/// <summary>
	/// Special_s the block weight.
	/// </summary>
	public static Dictionary<BlockType,float> Special_Block_Weight = new Dictionary<BlockType, float>{
		{BlockType.MATCHED_1LINE,5.543f},
		{BlockType.MATCHED_2LINES,8.914f},
		{BlockType.MATCHED_3LINES,12.571f},
		{BlockType.MATCHED_BOMB1,4.686f},
		{BlockType.MATCHED_BOMB2,12f},
		{BlockType.MATCHED_HEAL1,5f},
		{BlockType.MATCHED_HEAL2,5f},
		{BlockType.MATCHED_HEAL3,5f},
		{BlockType.MATCHED_THUNDER1,4f},
		{BlockType.MATCHED_THUNDER2,8f},
	};
	#endregion

	/// <summary>
	/// Determines whether this instance can erase the specified areaSpecialBlock targetBlock.
	/// </summary>
	/// <returns><c>true</c> if this instance can erase the specified areaSpecialBlock targetBlock; otherwise, <c>false</c>.</returns>
	/// <param name="areaSpecialBlock">Area special block.</param>
	/// <param name="targetBlock">Target block.</param>
	private bool checkSpecialBlockConnect(BlockType areaSpecialBlock,BlockType targetBlock)
	{
		// Special types connect only within one family, and each family is a contiguous range of
		// BlockType values, so this check depends on the enum's ordering. A type outside all four
		// ranges connects to nothing.
		if (areaSpecialBlock >= BlockType.MATCHED_1LINE && areaSpecialBlock <= BlockType.MATCHED_POWER2 &&
			targetBlock >= BlockType.MATCHED_1LINE && targetBlock <= BlockType.MATCHED_POWER2) {
			return true;
		}
		
		if (areaSpecialBlock >= BlockType.MATCHED_HEAL1 && areaSpecialBlock <= BlockType.MATCHED_HEAL3 &&
			targetBlock >= BlockType.MATCHED_HEAL1 && targetBlock <= BlockType.MATCHED_HEAL3) {
			return true;
		}
		
		if (areaSpecialBlock >= BlockType.MATCHED_CROSS1 && areaSpecialBlock <= BlockType.MATCHED_CROSS3 &&
			targetBlock >= BlockType.MATCHED_CROSS1 && targetBlock <= BlockType.MATCHED_CROSS3) {
			return true;
		}
		
		if (areaSpecialBlock >= BlockType.MATCHED_THUNDER1 && areaSpecialBlock <= BlockType.MATCHED_THUNDER3 &&
			targetBlock >= BlockType.MATCHED_THUNDER1 && targetBlock <= BlockType.MATCHED_THUNDER3) {
			return true;
		}
		return false;
	}

	#region Method
	public OnCalculateBlockListFinishedDelegate callBack;
	public Coroutine processCoroutien;

	public delegate void OnCalculateBlockListFinishedDelegate(List<Block> blobkList);

	public CoreGameSystem core;
	private Dictionary<Block, Vertex> adjacencyDict = new Dictionary<Block, Vertex>();
	/// <summary>
	/// visitList holds normal blocks already placed in an area, and areaVisitList holds the area
	/// that DFS is currently growing.
	/// </summary>
	private List<Vertex> visitList = new List<Vertex>();
	private List<Vertex> areaVisitList = new List<Vertex>();
	private List<VertexArea> vertexAreaList = new List<VertexArea>();
	private List<Vertex> specialBlockVisitList = new List<Vertex>();
	#endregion

	#region Data----------
	private BlockType checkingType = BlockType.NONE;
	private BlockType checkingSpecialBlock = BlockType.NONE;

	/// <summary>
	/// Finds the path.
	/// </summary>
	private VertexArea maxPath = new VertexArea();
	/// <summary>
	/// Flowings list.
	/// </summary>
	private Stack<Vertex> flowingList = new Stack<Vertex>();
	#endregion

	private const bool isDebug = false;
	private int totalDFSTime;
	private int pathCount;
	private Color col;
	private int pathSearchingCount;

	/// <summary>
	/// Work is spread over frames: a WaitForEndOfFrame is yielded after every ten vertices, after
	/// every ten adjacency builds, and after each area.
	/// </summary>
	public IEnumerator CalculateBlockList(Block[,] blockTable, OnCalculateBlockListFinishedDelegate callBack)
	{
		WaitForEndOfFrame waitingToken = new WaitForEndOfFrame ();

		adjacencyDict = new Dictionary<Block, Vertex> ();
		areaVisitList = new List<Vertex> ();
		visitList = new List<Vertex> ();
		vertexAreaList = new List<VertexArea> ();

		BlockAppendage blockAppendage = core.blocks.appendage;
		int loopCount = 0;
		for (int y = 0; y < blockTable.GetLength (1); y++) {
			for (int x = 0; x < blockTable.GetLength (0); x++) {
				Block currentBlock = blockTable [x, y];
				if (currentBlock != null && !blockAppendage.HasBlock (currentBlock)) {
					Vector2 coordinate = new Vector2 (x, y);
					Vertex tempV = new Vertex (currentBlock, coordinate);
					adjacencyDict [currentBlock] = tempV;
					if (++loopCount % 10 == 0) {
						yield return waitingToken;
					}
				}
			}
		}
		loopCount = 0;

		// Every vertex must exist before any adjacency is built, because createAdj looks
		// neighbours up in adjacencyDict.
		foreach (var item in adjacencyDict) {
			item.Value.createAdj (blockTable, adjacencyDict);
			if (++loopCount % 10 == 0) {
				yield return waitingToken;
			}
		}

		//calculate DFS
		totalDFSTime = 0;


		foreach (var item in adjacencyDict) {
			Vertex key = item.Value;
			if (!visitList.Contains (key) && !key.block.isSpecialBlock () && !key.block.isEnemyBlock()) {
				checkingType = BlockType.NONE;
				checkingSpecialBlock = BlockType.NONE;
				if (key.block.isEnemyBlock ()) {
					continue;
				}
				areaVisitList = new List<Vertex> ();
				areaVisitList.Add (key);
				visitList.Add (key);
				totalDFSTime++;


				if (key.block.isSpecialBlock ()) {
					checkingType = BlockType.NONE;
					checkingSpecialBlock = (BlockType)key.block._type;
					DFS (key);
				} else {
					checkingType = (BlockType)key.block._type;
					checkingSpecialBlock = BlockType.NONE;
					DFS (key);
				}
				VertexArea area = new VertexArea (areaVisitList);
				if (area.ADJ_list.Count >= 3)
					vertexAreaList.Add (area);

				yield return waitingToken;
			}
		}

		// Areas are tried in descending AreaScore order. The loop stops at the first area whose
		// best chain has at least three blocks; otherwise the chain from the last area tried is
		// used.
		vertexAreaList = vertexAreaList.OrderByDescending(key=>key.AreaScore).ToList();
		maxPath = new VertexArea ();
		if (vertexAreaList.Count > 0) {
			foreach (VertexArea item in vertexAreaList) {
				yield return StartCoroutine (findPath (item));
				if (maxPath != null && maxPath.ADJ_list != null && maxPath.ADJ_list.Count >= 3)
					break;
			}
		}

		if (callBack != null) {
			List<Block> eraseList = new List<Block> ();
			foreach (var item in maxPath.ADJ_list) {				
				eraseList.Add (item.block);
			}
			callBack (eraseList);
		}
	}
}
